/*
 * Tracks a fixed number of targets as one flag per world area index, counting distinct checked
 * areas and completing when that count reaches the total. Reset rebuilds the flags from the total,
 * and OnItemChecked marks areas and updates platform counters and achievements. Save and load
 * write the flags, so the count can be rebuilt from them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[CreateAssetMenu(menuName = "Hero Generations/Quests/Checklist")]
public class ChecklistQuest : Quest
{
    /// <summary>
    /// Holds one flag per world area index as returned by the world; its length follows
    /// _totalTargets after Reset or loading.
    /// </summary>
    protected List<bool> _targetList;
    protected int _totalTargets;
    protected int _completed;

    public int TotalListItems
    {
        get { return _totalTargets; }
        set
        {
            if (_totalTargets != value)
            {
                _totalTargets = value;
                Reset();
            }
        }
    }

	public override string GetDescription()
	{
		// For example, 3 of 5 targets done appends " (3/5)" to the localized description.
		return base.GetDescription() + string.Format(" ({0}/{1})", _completed, _totalTargets);
	}

    public override void Reset()
    {
		base.Reset();

        _completed = 0;
        _targetList = new List<bool>();

        for (int i = 0; i < _totalTargets; i++)
        {
            _targetList.Add(false);
        }

		if ( Type == QuestType.VisitAllWorlds )
		{
			// The player's current area counts as visited right after a reset, and the platform
			// counter is then synced to that count.
			OnItemChecked( GameManager.Instance.Player.HostWorldArea );

			if ( Platform.Instance )
				Platform.Instance.m_nTotalWorldsVisited = _completed;
		}
    }

    public virtual void OnItemChecked(WorldArea wArea)
    {
        if (wArea != null)
        {
            int index = GameManager.Instance.World.GetWorldAreaIndex(wArea);

            if (index >= 0)
			{
				// An area that is already checked is ignored, so visiting the same area twice
				// counts once.
				if ( !_targetList[index] )
				{
					_completed++;
					_targetList[index] = true;

					if ( NameKey == "Quests/Visit All Worlds" && Platform.Instance )
						Platform.Instance.m_nTotalWorldsVisited++;
				}
			}
        }

        // This test also runs for a null or unknown area, so such a call only re-tests completion;
        // with zero targets, 0 equals 0 and the quest completes.
        if (_completed == _totalTargets)
        {
            Complete = true;

			if ( Platform.Instance )
			{
				if ( NameKey == "Quests/Visit All Worlds" )
					Platform.Instance.m_nTotalWorldsVisited = _totalTargets;

				Platform.Instance.CheckAchievementConditions();
			}
        }
    }

    public override void SaveObjects(BinaryWriter writer)
    {
        base.SaveObjects(writer);

        int listItems = _targetList.Count;

        // The count is stored in one byte, which the loader reads back as the new total.
        writer.Write((byte)listItems);

        for (int i = 0; i < listItems; i++)
        {
            writer.Write(_targetList[i]);
        }
    }

    public override void LoadObjects(BinaryReader reader)
    {
        base.LoadObjects(reader);

        // _completed is counted again from the loaded flags.
        _completed = 0;
        _totalTargets = reader.ReadByte();

        _targetList = new List<bool>();

        for (int i = 0; i < _totalTargets; i++)
        {
            bool completed = reader.ReadBoolean();

            _targetList.Add(completed);

            if (completed)
                _completed++;
        }
    }
}
