using UnityEngine;

/// <summary>
/// Builds the Border and BorderPath nodes around its parent WorldArea.
/// </summary>
public class WorldAreaBorder : MonoBehaviour
{
    public void Generate()
    {
        throw new System.NotImplementedException();
    }
}
