using UnityEngine;

/// <summary>
/// Builds the Border and BorderPath nodes around its WorldArea.
/// </summary>
public class WorldAreaBorder : MonoBehaviour
{
    // The sides with a BorderPath in their middle.
    public Direction[] Paths;

    /// <summary>
    /// Fills the empty cells of the area's outer ring, so a second call changes nothing.
    /// </summary>
    public void Generate()
    {
        WorldArea area = GetComponent<WorldArea>();
        int width = area.WorldWidth;
        int height = area.WorldHeight;

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                Coords coords = new Coords(x, y);
                if ((x == 0 || y == 0 || x == width - 1 || y == height - 1) && area.GetNodeAt(coords) == null)
                {
                    area.PlaceNode(IsPath(coords, width, height) ? NodeType.BorderPath : NodeType.Border, coords);
                }
            }
        }
    }

    bool IsPath(Coords coords, int width, int height)
    {
        Coords middle = new Coords(width / 2, height / 2);
        for (int i = 0; i < Paths.Length; i++)
        {
            Coords side = Coords.DirectionToCoords(Paths[i]);
            if ((side.x != 0 && coords.x == (side.x < 0 ? 0 : width - 1) && coords.y == middle.y)
                || (side.y != 0 && coords.y == (side.y < 0 ? 0 : height - 1) && coords.x == middle.x))
            {
                return true;
            }
        }
        return false;
    }
}
