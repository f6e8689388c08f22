/*
 * Base asset type for every pickup. It carries localization keys, plain display text, a category
 * and a price, and it tracks which Node currently hosts it, announcing each change. Subclasses
 * override the icon properties and the four empty save hooks: SaveData and LoadData carry an
 * instance's own state, and SaveConnections and LoadConnections carry its links to other objects.
 */
using System;
using System.IO;
using I2.Loc;
using UnityEngine;

/// <summary>
/// LootFactory builds its category tables by casting the integers 0 up to the member count, so
/// these values must stay contiguous from zero.
/// </summary>
public enum LootCategory { General, Item, Armor, Combat, Gift, Book }

public class Loot : ScriptableObject{

    #region Essential Data

    public string NameKey;
    public string DescriptionKey;

    public string DisplayName;
    public string Description;

    public LootCategory Category;

    public int Price;

    Node _hostNode;

    #endregion

    #region Events

    public event Action<Loot> HostNodeChanged;

    #endregion

    #region Properties

    public virtual Sprite WorldIcon { get; protected set; }
    public virtual Sprite CalloutIcon {get; protected set;}

    /// <summary>
    /// HostNodeChanged fires only when the node actually changes, including a change to or from
    /// null.
    /// </summary>
    public Node HostNode { get { return _hostNode; } set { if (_hostNode != value) { _hostNode = value; if (HostNodeChanged != null) { HostNodeChanged(this); } } } }

    #endregion

    #region Methods

    /// <summary>
    /// Looks the key up through I2 Localization. DisplayName is a separate plain field and is not
    /// filled from here.
    /// </summary>
    public string GetName()
    {
        return ScriptLocalization.Get(NameKey);
    }

    public virtual string GetDescription()
    {
        return ScriptLocalization.Get(DescriptionKey);
    }

    #endregion

    #region Save/Load

    public virtual void SaveData(BinaryWriter writer)
    {
    }

    public virtual void LoadData(BinaryReader reader)
    {
    }

    public virtual void SaveConnections(BinaryWriter writer)
    {
    }

    public virtual void LoadConnections(BinaryReader reader)
    {
    }

    #endregion
}
