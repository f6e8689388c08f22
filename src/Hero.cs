/*
 * A playable character whose stats and look change as it ages through life stages. Initialization
 * rolls its starting stats and works out the age at which each later stage begins. Each change in
 * remaining life then re-checks the stage. A stage change adjusts Strength, swaps the head, nose
 * and hair sprites by the stored variant indices, and recolours the hair. Save and Load write and
 * read the stage data in one fixed field order after the base character data.
 */
using UnityEngine;
using System.IO;

public class Hero : Character
{
    protected LifeStage _currentLifeStage;

    private int[] _lifeStageAges;
    /// <summary>
    /// Strength bonus for each life stage, indexed by the stage's integer value. Only the
    /// difference between the old and new entries is applied when the stage changes.
    /// </summary>
    protected int[] _lifeStageStrengths = new int[] { 0, 10, 20, 10, 0 };

    /// <summary>
    /// Grey and near-white hair shades that override the chosen hair colour in the last life
    /// stages, unless the hero wears Golden equipment.
    /// </summary>
    private static readonly Color _elderlyHairColor = new Color(177.0f/255.0f, 177.0f / 255.0f, 177.0f / 255.0f);
    private static readonly Color _sageHairColor = new Color(238.0f / 255.0f, 238.0f / 255.0f, 238.0f / 255.0f);

    private Color _hairColor = Color.white;

    /// <summary>
    /// A value of -1 means no variant was chosen for that part, and the life-stage sprite swap is
    /// skipped for it.
    /// </summary>
    private int _headVariationIndex = -1;
    private int _facialHairVariationIndex = -1;
    private int _noseVariationIndex = -1;
    private int _hairVariationIndex = -1;

    public virtual LifeStage CurrentLifeStage
    {
        get { return _currentLifeStage; }
        set
        {
            // The setter does nothing when the stage is unchanged, so the strength bonus is never
            // applied twice.
            if (_currentLifeStage != value)
            {
                // Removes the old stage's bonus before adding the new one. Moving from an entry of
                // 20 to an entry of 10 lowers Strength by 10 overall.
                Strength -= _lifeStageStrengths[(int)_currentLifeStage];
                _currentLifeStage = value;
                Strength += _lifeStageStrengths[(int)_currentLifeStage];
                RefreshLifeStageAppearance();
                PlayEffect();
            }
        }
    }

    public override Color HairColor
    {
        get { return _hairColor; }
        set
        {
            if (_hairColor != value)
            {
                _hairColor = value;
                RefreshHairColor();
            }
        }
    }

    /// <summary>
    /// Only Head, Facial_Hair, Nose and Hair have variant slots. Any other part is ignored.
    /// </summary>
    public void SetVariantIndex(CharacterRigPart part, int index)
    {
        switch (part)
        {
            case CharacterRigPart.Head:
                _headVariationIndex = index;
                break;
            case CharacterRigPart.Facial_Hair:
                _facialHairVariationIndex = index;
                break;
            case CharacterRigPart.Nose:
                _noseVariationIndex = index;
                break;
            case CharacterRigPart.Hair:
                _hairVariationIndex = index;
                break;
        }
    }

    public int GetVariantIndex(CharacterRigPart part)
    {
        // Parts without a slot report 0, not the -1 used for an unset slot.
        int index = 0;

        switch (part)
        {
            case CharacterRigPart.Head:
                index = _headVariationIndex;
                break;
            case CharacterRigPart.Facial_Hair:
                index = _facialHairVariationIndex;
                break;
            case CharacterRigPart.Nose:
                index = _noseVariationIndex;
                break;
            case CharacterRigPart.Hair:
                index = _hairVariationIndex;
                break;
        }

        return index;
    }

    protected override void Awake()
    {
        base.Awake();

        // Holds the four ages at which the hero moves up a stage. It is allocated here so that
        // both InitializeInternal and Load can fill it.
        _lifeStageAges = new int[4]; 
    }

    protected override void InitializeInternal()
    {
        base.InitializeInternal();

        // Random.Range with int arguments excludes the upper bound, so Strength starts between 1
        // and 6 and Money between 100 and 500.
        Strength = 1 + Random.Range(0, 6);
        Damage = 5;
        Armor = 0;
        Fame = 0;

        Money = Random.Range(100, 501);

        Life.Initialize(86, 16);

        // The field is set directly, so the Child bonus is not added and no level-up effect plays
        // at creation.
        _currentLifeStage = LifeStage.Child;

        int remainingLife = Life.RemainingLife;
        // Each fraction of the remaining life marks where the next stage begins. The last one is
        // above 1, so the final stage is reached only if the hero outlives the remaining life it
        // had at start by five percent.
        float[] ageRanges = new float[] { 0.25f, 0.5f, 0.85f, 1.05f };

        for (int i = 0; i < ageRanges.Length; i++)
        {
            // With Age 16 and RemainingLife 70, this gives thresholds 34, 51, 76 and 90, since
            // Mathf.RoundToInt rounds 17.5, 59.5 and 73.5 to the even neighbour.
            _lifeStageAges[i] = Life.Age + Mathf.RoundToInt(remainingLife * ageRanges[i]);
        }

        RefreshLifeStageAppearance();
    }

    protected override void OnRemainingLifeChanged(int remainingLife)
    {
        base.OnRemainingLifeChanged(remainingLife);

        // Skips the check before initialization and after death, so rolling stats or dying never
        // triggers a stage change or effect.
        if (_initialized && !Dead)
        {
            CheckLifeStage();
        }
    }

    protected void CheckLifeStage()
    {
        LifeStage lifeStageCheck = LifeStage.Child;

        // Counts up from Child, one stage for each threshold the current age has reached. An age
        // past all four thresholds yields the stage after the last threshold.
        while((int)lifeStageCheck < _lifeStageAges.Length && Life.Age >= _lifeStageAges[(int)lifeStageCheck])
        {
            lifeStageCheck++;
        }

        if(CurrentLifeStage != lifeStageCheck)
        {
            CurrentLifeStage = lifeStageCheck;
        }
    }

    protected void RefreshLifeStageAppearance()
    {
        // A Child keeps the sprites it was built with. Later stages look up the sprite for each
        // chosen variant at the current stage.
        if (CurrentLifeStage > LifeStage.Child)
        {
            if (_headVariationIndex >= 0)
            {
                Sprite headSprite = CharacterFactory.FindLifeStageSprite(CharacterRigPart.Head, Gender, CurrentLifeStage, _headVariationIndex);
                Rig.SetPart(CharacterRigPart.Head, headSprite);
            }

            // Facial hair is applied only to males. It uses the variant sprite directly, with no
            // life-stage lookup.
            if (_facialHairVariationIndex >= 0 && Gender == Gender.Male)
            {
                Sprite facialHairSprite = CharacterFactory.GetSprite(CharacterRigPart.Facial_Hair, _facialHairVariationIndex);
                Rig.SetPart(CharacterRigPart.Facial_Hair, facialHairSprite);
            }

            if (_noseVariationIndex >= 0)
            {
                Sprite noseSprite = CharacterFactory.FindLifeStageSprite(CharacterRigPart.Nose, Gender, CurrentLifeStage, _noseVariationIndex);
                Rig.SetPart(CharacterRigPart.Nose, noseSprite);
            }

            if (_hairVariationIndex >= 0)
            {
                Sprite hairSprite = CharacterFactory.FindLifeStageSprite(CharacterRigPart.Hair, Gender, CurrentLifeStage, _hairVariationIndex);
                Rig.SetPart(CharacterRigPart.Hair, hairSprite);
            }
        }

        // Always runs, even for a Child, so that a stage change also updates the grey-hair
        // override.
        RefreshHairColor();
    }

    private void RefreshHairColor()
    {
        Color hairColor = _hairColor;

        // Golden equipment keeps the chosen colour at every stage. Otherwise the Sage and Elderly
        // stages force their shade. The stored _hairColor is left unchanged, so it returns if the
        // override stops applying.
        if(!HasEquipment(EquipmentType.Golden))
        {
            if (CurrentLifeStage == LifeStage.Sage)
            {
                hairColor = _sageHairColor;
            }
            else if (CurrentLifeStage == LifeStage.Elderly)
            {
                hairColor = _elderlyHairColor;
            }
        }

        Rig.HairColor = hairColor;
    }

    protected override void Die()
    {
        if (HostNode != null)
        {
            LootPack splashLootPack = LootFactory.Create(LootPackType.Gravestone);
            // The gravestone holds a quarter of the hero's money, with a floor of 200. 400 money
            // yields 200, and 2000 yields 500.
            splashLootPack.Loot.Add(LootFactory.Create(StatBonusType.Money, (int)Mathf.Max(Money * 0.25f, 200f)));
            HostNode.AddLoot(splashLootPack);
        }

        base.Die();
    }

    protected void PlayEffect()
    {
        GameObject particleFX = Instantiate((GameObject)Resources.Load("FX/LevelUpParticleFX"));
        // The effect is placed half a unit below the hero and parented to it, so it follows the
        // hero during its one-second life.
        particleFX.transform.position = transform.position + Vector3.down / 2;
        particleFX.transform.SetParent(transform);
        // Drawn 100 sorting steps above the hero so the particles appear in front of its sprites.
        particleFX.GetComponent<Renderer>().sortingOrder = SortingOrder + 100;
        Destroy(particleFX, 1);
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        // The write order here must match the read order in Load exactly.
        writer.Write((byte)_currentLifeStage);

        for(int i = 0; i < _lifeStageAges.Length; i++)
        {
            // Each age is stored as one byte, so only values from 0 to 255 round-trip.
            writer.Write((byte)_lifeStageAges[i]);
        }

        SaveLoadManager.Write(writer, HairColor);

        // A signed byte keeps the -1 "unset" marker intact across a save and load.
        writer.Write((sbyte)_headVariationIndex);
        writer.Write((sbyte)_facialHairVariationIndex);
        writer.Write((sbyte)_noseVariationIndex);
        writer.Write((sbyte)_hairVariationIndex);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        // The stage is read into the field directly, bypassing the setter, so loading neither
        // changes Strength nor plays the effect.
        _currentLifeStage = (LifeStage)reader.ReadByte();

        for (int i = 0; i < _lifeStageAges.Length; i++)
        {
            _lifeStageAges[i] = reader.ReadByte();
        }

        // Assigning through the property refreshes the hair only when the loaded colour differs.
        // The appearance call below covers the rest.
        HairColor = SaveLoadManager.ReadColor32(reader);

        _headVariationIndex = reader.ReadSByte();
        _facialHairVariationIndex = reader.ReadSByte();
        _noseVariationIndex = reader.ReadSByte();
        _hairVariationIndex = reader.ReadSByte();

        RefreshLifeStageAppearance();
    }
}
