/*
 * Loot item that grants a stat bonus of a given Type and Value, and uses the base description as a
 * format pattern filled in with Value.
 */
using System;
using UnityEngine;

/// <summary>
/// Gives some Stat Bonus to the player on pickup.
/// </summary>
[CreateAssetMenu(menuName = "Hero Generations/Loot/Stat Bonus")]
public class StatBonus : Loot
{
    public int Value { get; set; }

    public StatBonusType Type;

    [SerializeField]
    Sprite[] _worldIcons;
    [SerializeField]
    public Sprite _calloutIcon;

    public override Sprite WorldIcon
    {
        // Only the first sprite of the array is ever returned as the world icon.
        get { return _worldIcons[0]; }
    }
    public override Sprite CalloutIcon
    {
        get { return _calloutIcon; }
        protected set { _calloutIcon = value; }
    }

    /// <summary>
    /// With a base description such as "+{0} Strength" and Value 5, this returns "+5 Strength". If
    /// the pattern is malformed, a warning is logged and the raw text is returned unchanged.
    /// </summary>
    public override string GetDescription()
    {
        string desc = base.GetDescription();
        try
        {
            desc = string.Format(desc, Value);
        }
        catch (FormatException ex)
        {
            Debug.LogWarning(ex.Message + "\nStat Bonus description format failed. Type == " + Type + ", Description == " + desc);
        }
        return desc;
    }

    public override string ToString()
    {
        return string.Format("StatBonus: Type == {0}, Value == {1}", Type.ToString(), Value);
    }
}
