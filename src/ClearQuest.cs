/*
 * Completes when every node of the chosen type in the assigned world area has been cleared.
 * Refresh moves NodeCleared subscriptions from the old target nodes to the nodes found in the new
 * area, counts those already cleared and tests completion. Reset and loading connections both call
 * Refresh, so the counts match the current world.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[CreateAssetMenu(menuName = "Hero Generations/Quests/Clear")]
public class ClearQuest : WorldAreaQuest
{
    public NodeType NodeType;

    List<Node> _targetNodes;
    int _totalNodes;
    int _nodesCleared;

    public override WorldArea WorldArea
    {
        get { return base.WorldArea; }
        set
        {
            // Only a different area triggers a refresh here, while Reset refreshes even for the
            // same area.
            if (_worldArea != value)               
                Refresh(value);
        }
    }

    void Refresh()
    {
        Refresh(WorldArea);
    }

    void Refresh(WorldArea value)
    {
        // Unsubscribing first stops nodes of a previous area from still advancing this quest.
        if (_targetNodes != null)
        {
            for (int i = 0; i < _targetNodes.Count; i++)
            {
                NodeClearedHandler handler = _targetNodes[i].GetComponent<NodeClearedHandler>();

                if (handler != null)
                {
                    handler.NodeCleared -= OnNodeCleared;
                }
            }
        }

        base.WorldArea = value;

        if (_worldArea != null)
        {
            _targetNodes = WorldArea.FindNodes(NodeType);
            _totalNodes = _targetNodes.Count;
            _nodesCleared = 0;

            for (int i = 0; i < _totalNodes; i++)
            {
                NodeClearedHandler handler = _targetNodes[i].GetComponent<NodeClearedHandler>();

                if (handler != null)
                {
                    // Nodes cleared before the quest was attached count at once, so a fully
                    // cleared area completes immediately; an area with no matching nodes gives 0
                    // of 0 and also completes.
                    if (handler.Cleared == true)
                    {
                        _nodesCleared++;
                    }

                    handler.NodeCleared += OnNodeCleared;
                }
            }

            if (_nodesCleared == _totalNodes)
            {
                Complete = true;
            }
        }
    }

    public override string GetDescription()
    {
        return base.GetDescription() + string.Format(" ({0}/{1})", _nodesCleared, _totalNodes);
    }

    public override void Reset()
    {
        base.Reset();
        Refresh();
    }

    void OnNodeCleared(Node node)
    {
        _nodesCleared++;

        if (_nodesCleared == _totalNodes)
        {
            Complete = true;
        }
    }

    public override void LoadConnections(BinaryReader reader)
    {
        base.LoadConnections(reader);
        Refresh();
    }
}
