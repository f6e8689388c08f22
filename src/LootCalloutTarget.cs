using UnityEngine;

/// <summary>
/// Marks where a callout of the given kind flies to.
/// </summary>
public class LootCalloutTarget : MonoBehaviour
{
    public TargetType type;
}
