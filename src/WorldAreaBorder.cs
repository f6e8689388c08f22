using UnityEngine;

/// <summary>
/// Builds the Border and BorderPath nodes around its parent WorldArea.
/// </summary>
public class WorldAreaBorder : MonoBehaviour
{
    // The sides with a BorderPath in their middle.
    public Direction[] Paths;

    public void Generate()
    {
        throw new System.NotImplementedException();
    }
}
