/*
 * Value type for integer grid positions. It supplies unit offsets for the four sides, conversions
 * both ways between those offsets and Direction, and equality that compares both components. Its
 * arithmetic operators can add or subtract a Direction, which moves the position by one step.
 */
using UnityEngine;
// Coords are Cartesian coordinates referencing the indices of TownNodes and patches in Town
public struct Coords
{
    public int x;
    public int y;

    public Coords(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// None is the zero offset, so it equals new Coords() and the default value of the struct.
    /// DirectionToCoords also returns it for any Direction its switch does not list.
    /// </summary>
    public static readonly Coords None  = new Coords(0, 0);
    public static readonly Coords West  = new Coords(-1, 0);
    public static readonly Coords North = new Coords(0, 1);
    public static readonly Coords East  = new Coords(1, 0);
    public static readonly Coords South = new Coords(0, -1);

    /// <summary>
    /// Lists the four unit offsets in West, North, East, South order, matching
    /// DirectionHelper.SideDirections index for index.
    /// </summary>
    public static Coords[] SideCoords = new Coords[] { West, North, East, South };

    public override string ToString()
    {
        return string.Format("({0},{1})", x, y);
    }

    public override bool Equals(object obj)
    {
        bool equal = false;
        if (obj is Coords)
            equal = (this == (Coords)obj);
        return equal;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();    
    }

    public static Coords DirectionToCoords(Direction direction)
    {
        Coords coords = new Coords();

        switch (direction)
        {
            case Direction.None:    coords = Coords.None;   break;
            case Direction.West:    coords = Coords.West;   break;
            case Direction.North:   coords = Coords.North;  break;
            case Direction.East:    coords = Coords.East;   break;
            case Direction.South:   coords = Coords.South;  break;
            default:                                        break;
        }

        return coords;
    }

    /// <summary>
    /// Reverse of DirectionToCoords: it tries each Direction cast from the integers 0 to 4 and
    /// returns true with the first one whose offset equals coords. A value such as (1,1) equals
    /// none of the offsets DirectionToCoords can produce, so the method returns false and leaves
    /// resultDirection as None.
    /// </summary>
    public static bool CoordsToDirection(Coords coords, out Direction resultDirection)
    {
        bool found = false;
        resultDirection = Direction.None;

        for (int direction = 0; direction < 5; direction++)
        {
            Direction test = (Direction)direction;
            if (coords == DirectionToCoords(test))
            {
                resultDirection = test;
                found = true;
                break;
            }
        }

        return found;
    }

    /// <summary>
    /// Squared Euclidean distance, computed in integers and returned as a float. From (1,2) to
    /// (4,6) the difference is (3,4), giving 9 + 16 = 25.
    /// </summary>
    public float SqrDistance(Coords coords)
    {
        Coords diffCoords = coords - this;
        return (diffCoords.x * diffCoords.x + diffCoords.y * diffCoords.y);
    }

    public static bool operator == (Coords a, Coords b) { return a.x == b.x && a.y == b.y; }
    public static bool operator != (Coords a, Coords b) { return a.x != b.x || a.y != b.y; }

    public static Coords operator + (Coords a, Coords b) { return new Coords(a.x + b.x, a.y + b.y); }
    public static Coords operator - (Coords a, Coords b) { return new Coords(a.x - b.x, a.y - b.y); }

    /// <summary>
    /// Adding a Direction moves one step along its unit offset, so (2,3) + East gives (3,3). None,
    /// or a value the switch does not list, leaves the position unchanged.
    /// </summary>
    public static Coords operator + (Coords a, Direction b) { return a + DirectionToCoords(b); }
    public static Coords operator - (Coords a, Direction b) { return a - DirectionToCoords(b); }
}
