/*
 * Loot that contains other loot. LootFactory copies its Loot list entry by entry, and LootHost
 * hands the entries out when the pack is opened.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Saved as one byte and parsed from asset names, so names must match a member and values must stay
/// under 256.
/// </summary>
public enum LootPackType
{
    BookHealth = 0, BookHealthSmall,
    BookWeapons1, BookWeapons2, BookWeapons3,
    BookArmor1, BookArmor2, BookArmor3,
    BookKeys1, BookKeys2, BookKeys3,
    BookTreasure1, BookTreasure2, BookTreasure3,
    BookTraining1, BookTraining2, BookTraining3,
    BookBombs1, BookBombs2, BookBombs3,
    BookMisc1, BookMisc2, BookMisc3,
    Gravestone, GravestoneRamp, GravestoneSmall,
    Chest1, Chest2, Chest3,
    Locker1, Locker2, Locker3,
    Drawer1, Drawer2, Drawer3,
    Tank, Crumbs, Fireworks,
    Smuggler, Book2, Book3
};

[CreateAssetMenu(menuName = "Hero Generations/Loot/Loot Pack")]
public class LootPack : Loot
{
    /// <summary>
    /// Hidden in the Inspector because LootFactory overwrites it from the asset name.
    /// </summary>
    [HideInInspector][SerializeField]
    public LootPackType Type;

    [SerializeField]
    private Sprite[] _worldIcons;

    public List<Loot> Loot = new List<Loot>();

    /// <summary>
    /// Only the first sprite is used, so the array needs at least one entry.
    /// </summary>
    public override Sprite WorldIcon { get { return _worldIcons[0]; } }
    public override Sprite CalloutIcon { get { return WorldIcon; } }
}
