/*
 * Completes a build goal once a node of the chosen type is placed in the assigned world area. Each
 * time the area changes, the NodePlaced subscription moves from the old area to the new one.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Hero Generations/Quests/Build")]
public class BuildQuest : WorldAreaQuest
{
    public NodeType NodeType;

    public override WorldArea WorldArea
    {
        get { return base.WorldArea; }
        set
        {
            if (_worldArea != value)
            {
                if (_worldArea != null)
                {
                    _worldArea.NodePlaced -= OnNodePlaced;
                }

                base.WorldArea = value;

                if (_worldArea != null)
                {
                    _worldArea.NodePlaced += OnNodePlaced;
                    // Only a newly assigned non-null area resets the quest, so clearing the area
                    // keeps the current completion state.
                    Reset();
                }
            }
        }
    }

    void OnNodePlaced(Node node)
    {
        if (node.type == NodeType)
        {
            Complete = true;

			if ( node.type == NodeType.Monument && Platform.Instance )
			{
				Platform.Instance.m_nMonumentBuilt++;
				Platform.Instance.CheckAchievementConditions();
			}
        }
    }
}
