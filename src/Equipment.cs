/*
 * Defines equipment as a kind of loot. EquipmentType numbers every piece: values at or above
 * Builder1 count as traits and lower values count as items. Equipment holds one asset's stats and
 * ability flags. Two Equipment instances are equal when their Types match, so copies made from the
 * same asset compare equal and hash alike. The state each instance carries is the Quest and Source
 * links, which SaveConnections writes and LoadConnections restores after the base class has
 * handled its own part.
 */
using UnityEngine;
using System.IO;

public enum EquipCategory
{
    Equip, Weapon, Helm, Neck, Chest, Feet, Special
}

/// <summary>
/// Each value is a single bit, so hat and top can be combined with bitwise OR, and None is the
/// empty set.
/// </summary>
public enum EquipFlags : int //: https://msdn.microsoft.com/en-us/library/vstudio/system.flagsattribute(v=vs.110).aspx
{
    None = 0x00,
    PlayerHat = 0x01,
    PlayerTop = 0x02
};

// Equipment Trait list value starts, to break up the enum.
public enum EquipmentType
{
    /// <summary>
    /// LootFactory parses each equipment asset's name into this enum, so asset names must spell a
    /// member exactly. Values are also saved as one byte, so every value must stay below 256.
    /// </summary>
    Idol = 0,
    Bone1,
    Bone2,
    Letter,
    Conch,
    Map1,
    Map2,
    Golden,
    Baby,

    /// <summary>
    /// Builder1 (60) is Equipment.FirstTrait, so it and every member numbered at or above it count
    /// as traits, including the Builder2 and Builder3 blocks. IronReaper shares its value, so
    /// either name parses to 60.
    /// </summary>
    Builder1 = 60,
    IronReaper = Builder1,
    CrohmiteReaper = Builder1 + 1,
    BambooSword = Builder1 + 2,
    BambooWand = Builder1 + 3,
    BambooWaand = Builder1 + 4,
    Mace = Builder1 + 5,
    Knife = Builder1 + 6,
    TrainingHelmet = Builder1 + 7,
    StonesThrow = Builder1 + 8,
    Guide = Builder1 + 9,
    Flyer = Builder1 + 10,

    BambooHat = Builder1 + 11,
    Cowl = Builder1 + 12,
    IronNecklace = Builder1 + 13,
    RunInTerror = Builder1 + 14,
    Whistle = Builder1 + 15,
    ChemicalFire = Builder1 + 16,
    BambooArmor = Builder1 + 17,
    Sandals = Builder1 + 18,
    Cleats = Builder1 + 19,
    EnchantedKey = Builder1 + 20,
    MiniKey = Builder1 + 21,
    LangentsKey = Builder1 + 22,
    SkullKey = Builder1 + 23,
    YellowKey = Builder1 + 24,
    KeyRing = Builder1 + 25,
    RedKey = Builder1 + 26,
    OldHagsFate = Builder1 + 27,
    BoosterKey = Builder1 + 28,
    GoldRing = Builder1 + 29,
    BrassKey = Builder1 + 30,
    Ticket = Builder1 + 31,
    Map = Builder1 + 32,
    MineCar = Builder1 + 33,
    ClimbingGear = Builder1 + 34,
    Chemical = Builder1+35,
    BrassHorn = Builder1+36,
    CashBox = Builder1+37,
    HeartRugg = Builder1+38,
    Gasmask = Builder1+39,
    GoldenShovel = Builder1+40,
    RoyalBeacon = Builder1+41,
    Diaper = Builder1+42, 
    Soap = Builder1+43,
    MapMachine = Builder1+44,
    KeyOfRoyalty = Builder1+45,
    EternalKey = Builder1+46,
    Spellbook = Builder1+47,
    BookOfHealth = Builder1+48,
    BookOfTraining = Builder1+49,
    FancyHat = Builder1+50,
    InverterKey = Builder1+51,
    SummonerKey = Builder1+52,
    MegaKey = Builder1+53,
    GoldClaw = Builder1+54,
    HolyArmor = Builder1+55,
    MinecartKey = Builder1+56,
    StationKey = Builder1+57,
    GoldStar = Builder1+58,
    StunGrenade = Builder1+59,

    /// <summary>
    /// Members after TreasureMaker take implicit values counting up from 130, so BrokenBeacon is
    /// 131 and AdminShell is 144, still below Builder3 at 150.
    /// </summary>
    Builder2 = 130,
    TreasureMaker = Builder2,
    BrokenBeacon,
    FlashBomb,
    BodyGuard,
    Parachute,
    ParachuteBag,
    DiplomasSword,
    DiplomasHorn,
    DiplomasClaw,
    DiplomasShovel,
    DiplomasGoldenShovel,
    GreenShell,
    RedShell,
    OrangeShell,
    AdminShell,

    /// <summary>
    /// The implicit numbering runs from 150 to BonusBlitz at 163, which is the largest value in the
    /// enum.
    /// </summary>
    Builder3 = 150,
    WarhammerScarletCraft = Builder3,
    Spellbook2,
    Spellbook3,
    Spellbook4,
    BombBlast,
    PoisonBomb,
    StrangeSmog,
    MagneticBomb,
    FreezeBomb,
    ChillMistBomb,
    Bombinomicon,
    Noncense,
    BombSquad,
    BonusBlitz,


    /// <summary>
    /// LovelyList is pinned to 127, inside the gap between Builder1 + 59 (119) and Builder2 (130),
    /// so it shares no value with another member and counts as a trait.
    /// </summary>
    LovelyList = 127

};

/// <summary>
/// Each asset made from this menu is a template: LootFactory loads it, keys it by its parsed Type
/// and hands out Instantiate copies.
/// </summary>
[CreateAssetMenu(menuName = "Hero Generations/Loot/Equipment")]
public class Equipment : Loot
{
    public const EquipmentType FirstTrait = EquipmentType.Builder1;
    
    /// <summary>
    /// Type is hidden in the Inspector because LootFactory overwrites it from the asset name when
    /// the factory is first used.
    /// </summary>
    [HideInInspector][SerializeField]
    public EquipmentType Type;

    /// <summary>
    /// Rarity orders equipment in the factory's sorted lists, and random picks choose from a
    /// contiguous run of these values.
    /// </summary>
    public int Rarity;
    
    [SerializeField]
    Sprite _worldIcon;
    public Sprite[] EquiptSprites;

    [Space()]
    public int MinStrength; //health, whatever
    public int MaxStrength;

    public int MinDamage;
    public int MaxDamage;

    public float DamageBonusPercent;
    public float StrengthBonusPercent;

    public float MateDiscountPercent;

    public int MinArmor;
    public int MaxArmor;

    [Space()]
    public bool WalkOnWater = false;
    public bool WalkOnRocks = false;
    public bool ActivatesOnTownOnly = false;
    public bool ActivatesOnArenaOnly = false;
    public bool ActivatesOnEquip = false;
    public bool BlocksEnvironmentDamage = false;

    public bool isKey = false;

    public bool MapKnowledge;
    public bool SummonAirship;

    [Space()]
    public float StealPercent;
    public int RepairValue;

    public float ShopDiscount;
    public float CombatWinFameBonus;
    public float CombatRunFameDiscount;
    public float GoldMineBonus;
    public float GraveStoneBonus;
    public float CombatKillFameBonus;
    public int NodeDamageValue;
    public int LifeStealValue;

    public float FarmGoldBonus;

    [Space()]
    public int AreaStrengthBuff; // max value of a strength buff crystal that can spawn in this area
    public bool ActivatesInAllAreas;
    public bool ActivatesInForest;
    public bool ActivatesInDesert;
    public bool ActivatesInMeadow;
    public bool ActivatesInIsland;
    public bool ActivatesInSwamp;
    public bool ActivatesInVolcano;

    #region Properties

    public override Sprite WorldIcon { get { return _worldIcon; } }
    /// <summary>
    /// The callout reuses the world sprite, so both icons always show the same image.
    /// </summary>
    public override Sprite CalloutIcon { get { return WorldIcon; } protected set { base.WorldIcon = value; } }

    /// <summary>
    /// Example: Ticket (60 + 31 = 91) is a trait, while Map1 (5) is an item.
    /// </summary>
    public bool IsTrait { get { return Type >= FirstTrait; } }

    /// <summary>
    /// Quest and Source are links set on each instance and are persisted only through
    /// SaveConnections.
    /// </summary>
    public Quest Quest { get; set; }
    public Node Source { get; set; }

    #endregion

    #region Methods

    public override string ToString()
    {
        return DisplayName;
    }

    /// <summary>
    /// An argument that is not Equipment becomes null through as, and because this is never null
    /// the operator then returns false.
    /// </summary>
    public override bool Equals(object o)
    {
        Equipment e = o as Equipment;
        return (e == this);
    }
    /// <summary>
    /// Hashing Type puts equal instances, which always share a Type, in the same bucket.
    /// </summary>
    public override int GetHashCode()
    {
        return Type.GetHashCode();
    }

    /// <summary>
    /// Equipment adds no data of its own here, so the stream layout stays exactly Loot's.
    /// </summary>
    public override void SaveData(BinaryWriter writer)
    {
        base.SaveData(writer);
    }

    public override void LoadData(BinaryReader reader)
    {
        base.LoadData(reader);
    }

    #endregion

    #region Save/Load

    /// <summary>
    /// The layout is a bool for the quest, the quest index if present, a bool for the source, and
    /// then the source node's x and y as floats. LoadConnections reads the same fields in the same
    /// order after its base call, so the two methods must change together.
    /// </summary>
    public override void SaveConnections(BinaryWriter writer)
    {
        base.SaveConnections(writer);

        writer.Write(Quest != null);
        if (Quest != null)
        {
            writer.Write(GameManager.Instance.QuestManager.GetQuestIndex(Quest));
        }
        writer.Write(Source != null);
        if (Source != null)
        {
            // Only the 2D position is stored, and the node is found again by that position on
            // load, so nodes must keep their positions between save and load.
            writer.Write(Source.transform.position.x);
            writer.Write(Source.transform.position.y);
        }
    }

    public override void LoadConnections(BinaryReader reader)
    {
        base.LoadConnections(reader);

        bool hasQuest = reader.ReadBoolean();
        if (hasQuest)
        {
            Quest = GameManager.Instance.QuestManager.GetQuestAt(reader.ReadByte());
        }

        bool hasSource = reader.ReadBoolean();
        if (hasSource)
        {
            // Arguments are evaluated left to right, so the first float read is x and the second
            // is y, matching the write order.
            Vector2 sourcePos = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            Source = GameManager.Instance.World.GetNode(sourcePos);
            // A restored ticket whose source is a Station adds itself back to that station's
            // tickets. Any other source, or no node found, leaves it unregistered.
            if (Type == EquipmentType.Ticket)
            {
                Station s = Source as Station;
                if (s != null)
                {
                    s.AddTicket(this);
                }
            }
        }         

    }

    #endregion

    #region Operators

    /// <summary>
    /// The null checks use object.Equals, which compares references, so they never call this
    /// operator again. Two nulls are equal, a null and a non-null are not, and two instances are
    /// equal when their Types match, for example two separate copies of Knife.
    /// </summary>
    public static bool operator ==(Equipment e1, Equipment e2)
    {
        bool eq = false;
        if (!object.Equals(e1, null))
        {
            if (!object.Equals(e2, null))
            {
                if (e1.Type == e2.Type)
                {
                    eq = true;
                }
            }
        }
        else if (object.Equals(e2, null))
        {
            eq = true;
        }
        return eq;
    }

    public static bool operator !=(Equipment e1, Equipment e2)
    {
        return !(e1 == e2);
    }

    #endregion
}
