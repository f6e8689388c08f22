/// <summary>
/// Extension helpers for Direction. Flip maps each side to its opposite and returns None, or any
/// unlisted value, unchanged. SideDirections lists the four sides in the same order as
/// Coords.SideCoords.
/// </summary>
public static class DirectionHelper
{
    public static Direction[] SideDirections = new Direction[] { Direction.West, Direction.North, Direction.East, Direction.South };

    public static Direction Flip(this Direction direction)
    {
        switch(direction)
        {
            case Direction.West:    direction = Direction.East;     break;
            case Direction.North:   direction = Direction.South;    break;
            case Direction.East:    direction = Direction.West;     break;
            case Direction.South:   direction = Direction.North;    break;
            case Direction.None:                                    break;
        }

        return direction;
    }
}
