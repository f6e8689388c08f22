/*
 * AI movement for an actionable character that targets towns. When it has no destination, it picks
 * a random town, retargets to an improved neighbouring node where one exists, and walks there. On
 * reaching the destination, it damages the node during the same move refresh. If the destination
 * is a Lair, or the character stands on a BuildLocation, the destination is kept. Otherwise, while
 * standing on a BuildLocation, it drops the destination and makes a plain move.
 */
using UnityEngine;
using System.Collections.Generic;

public class RobotController : CharacterControllerAI, IActionable
{
    private List<Town> _towns;

    public event System.Action<IActionable> ActionComplete;
    
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Returns true only when the character is on a BuildLocation and the destination node is not a
    /// Lair.
    /// </summary>
    private bool CheckForNeedToMoveTarget()
    {
        if(_character.HostWorldArea.GetNodeAt(Destination) is Lair)
        {
            return false;
        }
        
        if (_character.HostNode is BuildLocation)
        {
            return true;
        }

        return false;
    }

    private Coords FindTargetToDamage()
    {
        _towns = _character.HostWorldArea.FindNodes<Town>();
        
        if (_towns != null && _towns.Count >= 1)
        {
            // Random.Range with int arguments excludes the upper bound, so every town in the list
            // can be picked.
            Node targetNode = _towns[Random.Range(0, _towns.Count)];

            if(targetNode)
            {
                List<Node> neighbors = targetNode.HostWorldArea.GetNeighbors(targetNode);

                for (int i = 0; i < neighbors.Count; i++)
                {
                    // The loop keeps overwriting the target, so the last improved
                    // non-BuildLocation neighbour in the list wins.
                    if (neighbors[i].TownImprovement && !(neighbors[i] is BuildLocation))
                    {
                        targetNode = neighbors[i];
                    }
                }
            }
            
            return targetNode.WorldAreaCoords;
        }

        // With no towns, the character targets its own position.
        return _character.WorldAreaCoords;
    }

    public override void RefreshPossibleMoves(bool mustMove = false, bool includeBorderPaths = true)
    {
        if (UseDestination && CheckForNeedToMoveTarget())
        {
            UseDestination = false;
            base.RefreshPossibleMoves(mustMove, includeBorderPaths);
            return;
        }

        // A fresh target is chosen only when no destination is active.
        if (false == UseDestination)
        {
            Destination = FindTargetToDamage();
            UseDestination = true;
        }

        if(HasAction())
        {
            DoAction();
        }

        // Flags are fixed here, so the caller's mustMove and includeBorderPaths apply only on the
        // early-return path.
        base.RefreshPossibleMoves(false, true);
    }

    public bool HasAction()
    {
        if(UseDestination && _character.HostNode.WorldAreaCoords == Destination)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The object is reactivated before damaging, so the damage call runs on an active object.
    /// </summary>
    public void DoAction()
    {
        gameObject.SetActive(true);
        DamageTargetNode();
    }

    private void DamageTargetNode()
    {
        _character.TryDamageNode();
    }
}
