// None is the cell itself; the sides follow in the order of DirectionHelper.SideDirections.
public enum Direction
{
    None = 0,
    West,
    North,
    East,
    South
}
