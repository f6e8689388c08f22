using UnityEngine;

/// <summary>
/// Extension methods that set a layer on a transform's object and on every descendant, recursing
/// through children.
/// </summary>
public static class ChangeLayers
{
    public static void ChangeLayersRecursively(this Transform trans, string name)
    {
        // Converts the layer name to its index and defers to the integer overload.
        ChangeLayersRecursively(trans, LayerMask.NameToLayer(name));
    }

    public static void ChangeLayersRecursively(this Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        foreach (Transform child in trans)
        {
            ChangeLayersRecursively(child, layer);
        }
    }
}
