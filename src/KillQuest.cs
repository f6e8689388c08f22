/*
 * Completes when the target character dies; the Target setter moves the Died subscription and
 * completes the quest at once if the target is already dead. A boss kill also checks the world's
 * boss checklist and raises platform counters. Saving connections records the target by its node
 * position and its index in that node's character list, and loading uses these to find it again.
 */
using UnityEngine;
using System.IO;

[CreateAssetMenu(menuName = "Hero Generations/Quests/Kill")] 
public class KillQuest : Quest
{
    Character _target;    

    public Character Target
    {
        get { return _target; }
        set
        {
            if (_target != null)
            {
                _target.Died -= OnTargetDied;
            }

            _target = value;

            if (_target != null)
            {
                _target.Died += OnTargetDied;

                // Assigning a target that is already dead still completes the quest.
                if (_target.Dead)
                    OnTargetDied(_target);
            }
        }
    }

    void OnTargetDied(Character target)
    {
        Complete = true;

        if (target.IsBoss)
        {
            Debug.Log("Boss killed!");

            ChecklistQuest bossQuest = (GameManager.Instance.World as World).KillAllBossesQuest;

            if (bossQuest != null)
                bossQuest.OnItemChecked(target.HostWorldArea);

			if ( Platform.Instance )
			{
				// A boss in a volcano area counts as the final boss, and any other boss counts
				// toward the general boss counter.
				if ( target.HostWorldArea is VolcanoWorldArea )
					Platform.Instance.m_nFinalBossKilled++;
				else
					Platform.Instance.m_nAnyBossKilled++;

				Platform.Instance.CheckAchievementConditions();
			}
        }
    }

    public override void SaveObjects(BinaryWriter writer)
    {
        base.SaveObjects(writer);

        // Stored in 16 bits, so the reward must stay within -32768 to 32767 to load back
        // unchanged.
        writer.Write((short)FameReward);
    }

    public override void LoadObjects(BinaryReader reader)
    {
        base.LoadObjects(reader);

        FameReward = reader.ReadInt16();
    }

    public override void SaveConnections(BinaryWriter writer)
    {
        base.SaveConnections(writer);

        writer.Write(_target != null);

        if (_target != null)
        {
            writer.Write(_target.transform.position.x);
            writer.Write(_target.transform.position.y);

            // The index is written as one byte, so the target's place in the node's character list
            // must fit in 0 to 255.
            writer.Write((byte)_target.HostNode.Characters.IndexOf(_target));
        }
    }

    public override void LoadConnections(BinaryReader reader)
    {
        base.LoadConnections(reader);

        bool hasTarget = reader.ReadBoolean();

        if (hasTarget)
        {
            Vector2 pos = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            Node node = GameManager.Instance.World.GetNode(pos);
            int characterIndex = reader.ReadByte();
            Target = node.Characters[characterIndex];
        }
    }
}
