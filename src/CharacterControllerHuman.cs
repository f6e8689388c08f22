using System;

/// <summary>
/// The player's controller: the moves the player may choose this turn, and the choice made.
/// </summary>
public class CharacterControllerHuman : CharacterController
{
    public event Action<Node> TargetNodeChanged;

    public bool CanMoveToCoords(Coords coords)
    {
        throw new NotImplementedException();
    }

    public void SetTargetCoords(Coords coords)
    {
        throw new NotImplementedException();
    }

    // Direction.None is the player's own node, that is, waiting a turn.
    public bool CanMoveInDiection(Direction direction)
    {
        throw new NotImplementedException();
    }

    public override void RefreshPossibleMoves(bool mustMove = false, bool includeBorderPaths = true)
    {
        throw new NotImplementedException();
    }
}
