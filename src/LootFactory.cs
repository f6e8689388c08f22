/*
 * Central registry and builder for loot. The static constructor loads every Loot asset under
 * Resources/Loot once, indexes equipment, stat bonuses and loot packs by type, and sorts equipment
 * by rarity into per-category item and trait lists. Create and Copy return Instantiate copies
 * rather than the registered assets, and CreateHost wraps a loot in a new LootHost spawned from
 * the prefab. RandomLoot rolls the kind of drop, and the random equipment helpers pick within a
 * rarity range from the sorted lists. Save and Load write a kind tag and a type, then let the loot
 * add its own data.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

/// <summary>
/// This class manages creation of loot to spawn (e.g. StatBonus, Equipment).  Use CreateHost to create a 
/// gameObject to place on the map to play.
/// </summary>
public static class LootFactory 
{

    #region Essential Data

    /// <summary>
    /// Loaded from Resources once, and CreateHost instantiates it for every host.
    /// </summary>
    static GameObject _lootHostPrefab;

    static Dictionary<StatBonusType, StatBonus> _statBonuses;
    static Dictionary<EquipmentType, Equipment> _equipment;
    static Dictionary<LootPackType, LootPack> _lootPacks;
    /// <summary>
    /// Non-trait equipment grouped by category, with each list sorted by ascending Rarity.
    /// </summary>
    static Dictionary<LootCategory, List<Equipment>> _itemCategories;
    /// <summary>
    /// Traits grouped by category the same way, also sorted by ascending Rarity.
    /// </summary>
    static Dictionary<LootCategory, List<Equipment>> _traitCategories;
    /// <summary>
    /// All traits in one list, sorted by ascending Rarity, used when no category is given.
    /// </summary>
    static List<Equipment> _traitsByRarity;
    static int _traitCount;

    #endregion

    #region Constructor

    static LootFactory()
    {
        _lootHostPrefab = Resources.Load<GameObject>("LootHost");

        _statBonuses = new Dictionary<StatBonusType, StatBonus>();
        _equipment = new Dictionary<EquipmentType, Equipment>();
        _lootPacks = new Dictionary<LootPackType, LootPack>();
        
        _itemCategories = new Dictionary<LootCategory, List<Equipment>>();
        _traitCategories = new Dictionary<LootCategory, List<Equipment>>();
        // Every LootCategory gets an empty list up front, so a lookup by category finds a list
        // even when no asset has that category.
        int categoryCount = Enum.GetValues(typeof(LootCategory)).Length;
        for (int i = 0; i < categoryCount; ++i)
        {
            _itemCategories.Add((LootCategory)i, new List<Equipment>());
            _traitCategories.Add((LootCategory)i, new List<Equipment>());
        }

        _traitsByRarity = new List<Equipment>();

        Loot[] allLoot = Resources.LoadAll<Loot>("Loot");
        for (int i = 0; i < allLoot.Length; ++i)
        {
            Equipment e = allLoot[i] as Equipment;
            if (e != null)
            {
                // The asset's file name decides its Type, and Enum.Parse throws if the name
                // matches no EquipmentType member.
                e.Type = (EquipmentType)System.Enum.Parse(typeof(EquipmentType), allLoot[i].name);
                // When two assets share a type, the first one loaded wins and the later ones are
                // left out entirely, including from the category lists.
                if (!_equipment.ContainsKey(e.Type)) 
                {
                    _equipment.Add(e.Type, e);
                    if (e.IsTrait)
                    {
                        _traitsByRarity.Add(e);
                        _traitCategories[e.Category].Add(e);
                    }
                    else
                    {
                        _itemCategories[e.Category].Add(e);
                    }
                }
            }
            else
            {
                StatBonus sb = allLoot[i] as StatBonus;
                // A StatBonus is keyed by its own serialized Type, not its name. A duplicate falls
                // into the else branch, where the LootPack cast fails and it is dropped.
                if (sb != null && !_statBonuses.ContainsKey(sb.Type))
                {
                    _statBonuses.Add(sb.Type, sb);
                }
                else 
                {
                    LootPack lp = allLoot[i] as LootPack;
                    if (lp != null)
                    {
                        // Loot packs, like equipment, take their Type from the asset name.
                        lp.Type = (LootPackType)System.Enum.Parse(typeof(LootPackType), allLoot[i].name);
                        if (!_lootPacks.ContainsKey(lp.Type))
                        {
                            _lootPacks.Add(lp.Type, lp);
                        }
                    }
                }
            }
        }

        // This sort is what lets RandomEquipment treat each list as ascending by Rarity.
        for (int i = 0; i < categoryCount; ++i)
        {
            _itemCategories[(LootCategory)i].Sort(CompareRarity);
            _traitCategories[(LootCategory)i].Sort(CompareRarity);
        }
        _traitsByRarity.Sort(CompareRarity);

        _traitCount = System.Enum.GetValues(typeof(EquipmentType)).Length - (int)Equipment.FirstTrait;
    }

    /// <summary>
    /// Null sorts before any equipment, and otherwise entries are ordered by Rarity. Example:
    /// rarities 2, 0, 1 sort to 0, 1, 2.
    /// </summary>
    static int CompareRarity(Equipment e1, Equipment e2)
    {
        if (e1 == null && e2 == null)
        {
            return 0;
        }
        if (e1 == null)
        {
            return -1;
        }
        if (e2 == null)
        {
            return 1;
        }
        return e1.Rarity.CompareTo(e2.Rarity);
    }

    #endregion

    #region Getters setters

    /// <summary>
    /// Indexes the dictionary directly, so an unregistered type throws KeyNotFoundException instead
    /// of returning null.
    /// </summary>
    public static Sprite GetIcon(StatBonusType statBonusType)
    {
        return _statBonuses[statBonusType].CalloutIcon;
    }

    public static Sprite GetIcon(EquipmentType equipmentType)
    {
        return _equipment[equipmentType].CalloutIcon;
    }

    #endregion

    #region Methods

    /// <summary>
    /// For an active prefab, LootHost's Awake runs during Instantiate, so its Renderer is already
    /// set when the Loot setter assigns the world sprite.
    /// </summary>
    public static LootHost CreateHost(Loot loot)
    {
        LootHost lootHost = GameObject.Instantiate<GameObject>(_lootHostPrefab).GetComponent<LootHost>();
        lootHost.Loot = loot;
        return lootHost;
    }

    public static LootHost CreateHost(EquipmentType type)
    {
        return CreateHost(Create(type));
    }

    public static LootHost CreateHost(StatBonusType bonusType, int value)
    {
        return CreateHost(Create(bonusType, value));
    }

    public static LootHost CreateHost(LootPackType packType)
    {
        return CreateHost(Create(packType));
    }

    /// <summary>
    /// A missing type only logs a warning and returns null, which the CreateHost overloads pass
    /// straight on.
    /// </summary>
    public static StatBonus Create(StatBonusType bonusType, int value)
    {
        StatBonus stat = null;
        if (_statBonuses.ContainsKey(bonusType))
        {
            stat = GameObject.Instantiate(_statBonuses[bonusType]);
            stat.Value = value;
        }
        else
        {
            Debug.LogWarning("Create StatBonus failed: StatBonus of type '" + bonusType.ToString() + "' not found.");
        }
        return stat;
    }

    public static Equipment Create(EquipmentType equipmentType)
    {
        Equipment e = null;
        if (_equipment.ContainsKey(equipmentType))
        {
            e = GameObject.Instantiate(_equipment[equipmentType]);
        }
        else
        {
            Debug.LogWarning("Create equipment failed: Equipment of type '" + equipmentType.ToString() + "' not found.");
        }
        return e;
    }

    /// <summary>
    /// Unlike the other Create overloads, an unknown pack type returns null without a warning. Copy
    /// also duplicates the template's contents, so filling or opening one pack leaves the
    /// registered one unchanged.
    /// </summary>
    public static LootPack Create(LootPackType packType)
    {
        LootPack lp = null;
        if (_lootPacks.ContainsKey(packType))
        {
            lp = (LootPack)Copy(_lootPacks[packType]);
        }
        return lp;
    }

    /// <summary>
    /// A copy that shares nothing with the original: a StatBonus keeps its Value, which
    /// Instantiate does not copy, and a pack's contents are copied too.
    /// </summary>
    public static Loot Copy(Loot loot)
    {
        StatBonus sb = loot as StatBonus;
        if (sb != null)
        {
            return Create(sb.Type, sb.Value);
        }
        Loot copy = GameObject.Instantiate(loot);
        LootPack lp = copy as LootPack;
        if (lp != null)
        {
            for (int i = 0; i < lp.Loot.Count; ++i)
            {
                lp.Loot[i] = Copy(lp.Loot[i]);
            }
        }
        return copy;
    }

    public static LootHost RandomLootHost(int rarity = 1, bool allowMisses = false, bool haunted=false)
    {
        return CreateHost(RandomLoot(rarity, allowMisses, haunted));
    }

    public static Loot RandomLoot(int rarity = 1, bool allowMisses = false, bool haunted=false)
    {
        Loot l = null;
        // The roll is 0 to 99 inclusive. It is made up front but only used once the rarity,
        // haunted and miss checks have all been passed.
        int rndLootChance = UnityEngine.Random.Range(0, 100);

        // A rarity of exactly 1000 leaves the result null.
        if (rarity == 1000)
        {
        }
        else if (haunted)
        {
            l = Create(StatBonusType.Lifespan, -3);
        }
        else if (allowMisses && UnityEngine.Random.Range(0, 12) <= 0)
        {
            l = Create(StatBonusType.Money, 0);
        }
        else if (rndLootChance <= 5)
        {
            // Item rarity trails the drop rarity by one and never goes below zero, so rarity 3
            // draws items of rarity 0 to 2.
            int maxEquipRarity = rarity - 1;
            if (maxEquipRarity < 0)
            {
                maxEquipRarity = 0;
            }
            l = RandomItem(LootCategory.Item, 0, maxEquipRarity);
        }           // 6%
        else if (rndLootChance <= 35)
        {
            // Example: rarity 2 gives (1 + 2) × 200 = 600 fame, and the money branch below would
            // give 500 × 2 = 1000.
            l = Create(StatBonusType.Fame, (1 + rarity) * (100*rarity));
        }          // 30%
        else if (rndLootChance <= 85)
        {
            l = Create(StatBonusType.Money, 500*rarity);
        }          // 50%
        else
        {
            // Range's upper bound is exclusive for ints, so rarity 2 draws 2 to 5 and the bonus is
            // 4 to 7 years.
            l = Create(StatBonusType.Lifespan, 2 + UnityEngine.Random.Range(rarity, rarity + rarity + 2));
        }                               // 14%

        return l;
    }

    /// <summary>
    /// Asks for an exact rarity by passing it as both the minimum and the maximum.
    /// </summary>
    public static Equipment RandomTrait(int rarity=0)
    {
        return RandomTrait(rarity, rarity);
    }

    public static Equipment RandomTrait(int minRarity, int maxRarity)
    {
        return RandomEquipment(_traitsByRarity, minRarity, maxRarity);
    }

    public static Equipment RandomTrait(LootCategory category, int minRarity, int maxRarity)
    {
        Equipment e = null;
        if (category == LootCategory.General)
        {
            // Range(0, 2) yields only 0 or 1, so General becomes Combat or Item with even odds.
            int cat = UnityEngine.Random.Range(0, 2);
            if (cat == 0)
            {
                category = LootCategory.Combat;
            }
            else if (cat == 1)
            {
                category = LootCategory.Item;
            }
            else
            {
                category = LootCategory.Item;
            }
        }
        if (_traitCategories.ContainsKey(category))
        {
            e = RandomEquipment(_traitCategories[category], minRarity, maxRarity);
            if (e == null)
            {
                Debug.LogWarning("Create equipment failed: No equipment found in category '" + category.ToString() + "' with rarity between " + minRarity + " and " + maxRarity + ".");
            }
        }
        else
        {
            Debug.LogWarning("Item category not found: " + category);
        }
        return e;
    }

    public static Equipment RandomItem(LootCategory category, int rarity=0)
    {
        return RandomItem(category, rarity, rarity);
    }

    public static Equipment RandomItem(LootCategory category, int minRarity, int maxRarity)
    {
        Equipment e = null;
        if (category == LootCategory.General)
        {
            // General becomes Combat, Gift or Item, with one chance in three each.
            int cat = UnityEngine.Random.Range(0, 3);
            if (cat == 0)
            {
                category = LootCategory.Combat;
            }
            else if (cat == 1)
            {
                category = LootCategory.Gift;
            }
            else
            {
                category = LootCategory.Item;
            }
        }
        if (_itemCategories.ContainsKey(category))
        {
            e = RandomEquipment(_itemCategories[category], minRarity, maxRarity);
            if (e == null)
            {
                Debug.LogWarning("Create equipment failed: No equipment found in category '" + category.ToString() + "' with rarity between " + minRarity + " and " + maxRarity + ".");
            }
        }
        else
        {
            Debug.LogWarning("Item category not found: " + category);
        }
        return e;
    }

    /// <summary>
    /// Finds the first index with Rarity at or above minRarity and the last with Rarity at or below
    /// maxRarity, then picks uniformly between them. This relies on the list's ascending sort.
    /// Example: rarities 0, 0, 1, 2, 3 with range 1 to 2 give indices 2 to 3. If no entry falls in
    /// range, the indices cross and null is returned.
    /// </summary>
    static Equipment RandomEquipment(List<Equipment> list, int minRarity, int maxRarity)
    {
        Equipment e = null;
        if (list != null && list.Count > 0)
        {
            int minIndex = list.Count;
            int maxIndex = -1;
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].Rarity >= minRarity)
                {
                    minIndex = i;
                    break;
                }
            }
            for (int i = list.Count - 1; i >= 0; --i)
            {
                if (list[i].Rarity <= maxRarity)
                {
                    maxIndex = i;
                    break;
                }
            }
            if (minIndex <= maxIndex)
            {
                int rndIndex = UnityEngine.Random.Range(minIndex, maxIndex+1);
                // Returns a fresh copy through Create, never the registered template.
                e = Create(list[rndIndex].Type);
            }
        }
        else
        {
            Debug.LogWarning("Create equipment failed: List of possible equipment is null or empty.");
        }
        return e;
    }

    #endregion

    #region Save/Load

    /// <summary>
    /// The layout is one tag byte (0 for null, 1 for a stat bonus, 2 for equipment, 3 for a pack),
    /// then the type as one byte, then for a stat bonus its value as a 16-bit short, and finally
    /// the loot's own SaveData. Types above 255 and values outside the short range do not
    /// round-trip.
    /// </summary>
    public static void Save(Loot loot, BinaryWriter writer)
    {
        if (loot == null)
        {
            writer.Write((byte)0);
        }
        else
        {
            StatBonus sb = loot as StatBonus;
            if (sb != null)
            {
                writer.Write((byte)1);
                writer.Write((byte)sb.Type);
                writer.Write((short)sb.Value);
            }
            else
            {
                Equipment equip = loot as Equipment;
                if (equip != null)
                {
                    writer.Write((byte)2);
                    writer.Write((byte)equip.Type);
                }
                else
                {
                    LootPack lp = loot as LootPack;
                    if (lp != null)
                    {
                        writer.Write((byte)3);
                        writer.Write((byte)lp.Type);
                    }
                    else
                    {
                        Debug.LogWarning("Failed to Save Loot.", loot);
                        // Any other Loot subclass throws after logging, so a new subclass needs
                        // its own tag here and a matching case in Load.
                        throw new Exception("Loot is not a StatBonus, Equipment, or LootPack.");
                    }
                }
            }
            loot.SaveData(writer);
        }
    }

    /// <summary>
    /// Rebuilds loot from the registry rather than from stored fields. A pack comes back as a fresh
    /// copy of its template with the template's contents, because Save writes only its type.
    /// </summary>
    public static Loot Load(BinaryReader reader)
    {
        Loot loot = null;

        byte lootType = reader.ReadByte();

        if (lootType != 0)
        {
            byte index = reader.ReadByte();
            switch (lootType)
            {
                case 1:    // StatBonus
                    short value = reader.ReadInt16();
                    loot = Create((StatBonusType)index, value);
                    break;
                case 2:
                    loot = Create((EquipmentType)index);
                    break;
                case 3:
                    loot = Create((LootPackType)index);
                    break;
                default:
                    throw new Exception("Invalid loot type: " + lootType);
            }
            // LoadData is skipped when the saved type is no longer registered.
            if (loot != null)
            {
                loot.LoadData(reader);
            }
        }
        return loot;
    }

    #endregion
}
