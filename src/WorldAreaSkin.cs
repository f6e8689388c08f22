using UnityEngine;

/// <summary>
/// The art of one world area.
/// </summary>
public class WorldAreaSkin : ScriptableObject
{
    public Sprite[] EmptyDetails;

    public Sprite[] Forest;
    public Sprite[] ForestCleared;

    public Sprite WaterBase;
    public Texture WaterSurface;
    public Sprite[] WaterCorners;
    public Sprite[] WaterCornersConvex;
}
