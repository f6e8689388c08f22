using System.Collections.Generic;

/// <summary>
/// Moves a computer-controlled character one step a turn: toward Destination when
/// UseDestination is set, else at random.
/// </summary>
public class CharacterControllerAI : CharacterController
{
    public bool UseDestination { get; set; }

    public Coords Destination { get; set; }

    /// <summary>
    /// Heading for Destination, the character takes the legal step that brings it closest, and
    /// stays once there or when no step brings it closer, unless it must move. Otherwise it picks
    /// one of its legal steps at random, staying put being one of them unless it must move.
    /// </summary>
    public override void RefreshPossibleMoves(bool mustMove = false, bool includeBorderPaths = true)
    {
        Node hostNode = _character.HostNode;
        List<Node> moves = new List<Node>();

        for (int i = 0; i < DirectionHelper.SideDirections.Length; i++)
        {
            Node node = GetMove(DirectionHelper.SideDirections[i], includeBorderPaths);
            if (node != null)
            {
                moves.Add(node);
            }
        }

        TargetNode = hostNode;

        if (UseDestination)
        {
            Coords coords = _character.WorldAreaCoords;
            float distance = coords.SqrDistance(Destination);

            if (coords != Destination)
            {
                for (int i = 0; i < moves.Count; i++)
                {
                    float moveDistance = moves[i].WorldAreaCoords.SqrDistance(Destination);
                    if (moveDistance < distance || (mustMove && TargetNode == hostNode))
                    {
                        distance = moveDistance;
                        TargetNode = moves[i];
                    }
                }
            }
        }
        else
        {
            if (!mustMove || moves.Count == 0)
            {
                moves.Add(hostNode);
            }

            TargetNode = moves[UnityEngine.Random.Range(0, moves.Count)];
        }
    }
}
