using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A dynamic node representing a discovered village or city that provides heroes, tribute and mates.
/// </summary>
public class Town : Node
{
    public event System.Action<TownType> TownTypeChanged;

    #region Public Member Variables

    public GameObject MateCountCalloutPrefab;

    #endregion

    #region Protected Member Variables

    // A reference to the player.
    protected Player _player;

    // A reference to the event view.
    private EventView _eventView;

    // A reference the hero that spawned in this town.
    private Character _owner;

    // The year this town's owner died in.
    private int _ownerDeathYear;

    // The maximum number of mates this town can provide.
    protected int _mateCountLimit;

    // How many buildings this town has that improve the mate count limit.
    private int _tavernCount;

    // How many buildings this town has that improve the bonus loot for beating a mate's quest.
    private int _museumCount;

    // Whether or not this town has a wonder that makes mates have rare traits.
    private bool _hasWonder;

    // Called when mate count changes.
    public System.Action<int> MateCountChanged;

    // The callout showing the number of mates this town has to offer.
    protected Callout _mateCountCallout;

    // Haunt flag.
    protected bool _haunted;

    // The town's hair color.
    protected Color _hairColor;

    // The town's skin color.
    protected Color _skinColor;

    // The town's type.
    protected TownType _townType;

    // The town's loot producer.
    protected LootProducer _tributeProducer;

    // Whether the town's type changed and a transform event is pending.
    private bool _townTransformEvent = false;

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets and sets the hero that spawned in this town.
    /// </summary>
    public Character Owner
    {
        get { return _owner; }
        set
        {
            // Unsubscribing from the old owner before swapping keeps a former owner's death from
            // clearing or re-timing this town's respawn.
            if (_owner != value)
            {
                if (_owner != null)
                {
                    _owner.Died -= OnOwnerDied;
                }

                _owner = value;

                if (_owner != null)
                {
                    _owner.Died += OnOwnerDied;
                }
            }
        }
    }

    /// <summary>
    /// Gets and sets this node's value.
    /// </summary>
    /// <value>This node's value.</value>
    public int Value { get; set; }

    /// <summary>
    /// Gets or sets the population.
    /// </summary>
    /// <value>The population.</value>
    public int Population { get; set; }

    /// <summary>
    /// The clan this town belongs to.
    /// </summary>
    public TownCulture Culture { get; private set; }

    /// <summary>
    /// The town's level.
    /// </summary>
    public int Level { get; private set; }

    /// <summary>
    /// Gets and sets the town's mates.
    /// </summary>
    public List<Hero> Mates { get; set; }

    /// <summary>
    /// Gets and sets whether the town has a monument.
    /// </summary>
    public bool HasMonument { get; private set; }

    /// <summary>
    /// The amount of bonus fame mate points this town will provide.
    /// </summary>
    public int MatingFameBonus { get; private set; }

    /// <summary>
    /// The amount of bonus card flips that will be given when matching with this town's mates.
    /// </summary>
    public int BonusCardFlips { get; private set; }

    /// <summary>
    /// Gets and sets whether this town is haunted.
    /// </summary>
    public bool Haunted
    {
        get { return _haunted; }
        set
        {
            _haunted = value;
            // The setter always re-evaluates the town type, so loading a saved haunt flag also
            // rebuilds type, level and mates.
            RefreshTownType();
        }
    }

    /// <summary>
    /// Gets or sets the town type.
    /// </summary>
    /// <value>The type of the town.</value>
    public TownType TownType
    {
        get { return _townType; }
        protected set
        {
            // A null type is ignored, so the previous type and tribute stay in place when a
            // resource lookup fails.
            if (_townType != value && value != null)
            {
                _townType = value;
                Renderer.sprite = _townType.WoldSprite;
                // Tribute spawning stays off (delay zero) unless a tribute prefab is actually
                // found below.
                _tributeProducer.SpawnDelay = 0;

                if (_townType.Tributes != null && _townType.Tributes.Length > 0)
                {
                    Loot prefab = _townType.Tributes[Random.Range(0, _townType.Tributes.Length)];

                    if (prefab != null)
                    {
                        Loot loot = Instantiate(prefab);

                        StatBonus statBonus = loot as StatBonus;

                        if (statBonus != null)
                        {
                            // Only stat-bonus tributes take the type's bonus value; other loot
                            // keeps its prefab values.
                            statBonus.Value = _townType.StatBonusValue;
                        }

                        _tributeProducer.Loot = loot;
                        _tributeProducer.SpawnDelay = _townType.SpawnDelay;
                    }
                }
                else
                {
                    // With no tributes listed the producer is emptied, but a listed null prefab
                    // leaves the previous loot in place with delay zero.
                    _tributeProducer.Loot = null;
                }

                Scaler.Pulse();

                if (TownTypeChanged != null)
                {
                    TownTypeChanged(_townType);
                }
            }
        }
    }

    #endregion

    #region Unity Methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        
        // Create mate list.
        Mates = new List<Hero>(); 

        // Get the tribute producer component.
        _tributeProducer = GetComponent<LootProducer>();
 
        // Get game manager instance.
        GameManager gameManager = GameManager.Instance;

        // Save a reference to the player.
        _player = gameManager.Player;

        // Save a reference to the event view.
        _eventView = gameManager.EventView;

        _skinColor = CharacterFactory.RandomSkinColor();
        _hairColor = CharacterFactory.RandomHairColor();

        // Start listening for year changes.
        gameManager.YearChanged += OnYearChanged;

        // Starting at the minimum year makes the respawn check pass on the first year change, so a
        // fresh town spawns its hero immediately.
        _ownerDeathYear = int.MinValue;
    }
        
    /// <summary>
    /// Raises the enable event.
    /// </summary>
    private void OnEnable()
    {
        RefreshMateCountCallout();
    }

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    public override void Initialize()
    {
        // The type is computed before base initialization so the sprite and tribute are in place
        // when the node finishes initializing.
        RefreshTownType();

        base.Initialize();
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        CalloutHost callouts = GameManager.Instance.WorldCalloutHost;

        // Create mate count callout.
        _mateCountCallout = Instantiate(MateCountCalloutPrefab).GetComponent<Callout>();

        // Add it to the world.
        callouts.Add(_mateCountCallout);

        // Refresh the callout.
        RefreshMateCountCallout();
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    private void OnDisable()
    {
        RefreshMateCountCallout();
    }

    /// <summary>
    /// Unsubscribe from the global year event so a destroyed town is not called back.
    /// </summary>
    protected override void OnDestroy()
    {
        GameManager.Instance.YearChanged -= OnYearChanged;

        base.OnDestroy();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Called when the hero that made this town dies.
    /// </summary>
    /// <param name="owner">Owner.</param>
    private void OnOwnerDied(Character owner)
    {
        // The player dying does not restart the respawn timer or release the town; only non-player
        // owners are cleared.
        if (!(owner is Player))
        {
            // Record when they died.
            _ownerDeathYear = GameManager.Instance.CurrentYear;

            // Clear the owner.
            Owner = null;
        }
    }

    /// <summary>
    /// Spawns a hero from this town.
    /// </summary>
    public virtual void SpawnHero()
    {
        // Create a hero.
        Hero hero = CharacterFactory.CreateHero();

        // Set skin color.
        hero.HairColor = _hairColor;
        hero.Rig.SkinColor = _skinColor;

        // Set owner.
        Owner = hero;

        // We have a chance to give the hero a piece of tribute.
        if (Random.value < .4f)
        {
            // Tribute loot can be null when the town type has no tributes.
            hero.ReceiveLoot( _tributeProducer.Loot);
        }

        // The hero will get between 0 and 2 hero traits.
        // The number of traits is determined by difficulty.
        int traitCount = 0;

        // Higher difficulties will always spawn with some hero traits.
        if (HostWorldArea.Difficulty > 1)
        {
            // Range upper bound is exclusive, so this gives 1 or 2 traits.
            traitCount = Random.Range(1, 3);
        }
        else if (Random.Range(0, 4) == 1)
        {
            traitCount = 1;
        }

        bool rare = false;
        Equipment trait= null;

        for (int i = 0; i < traitCount; i++)
        {
            trait = null;
            rare = false;

            // There is a chance that the hero will get one random trait.
            // Otherwise one is selected based on the town's culture.
            if (Random.Range(0, 7) == 4)
            {
                rare = true;
            }

            if (rare)
            {
                // There is a small chance to get a rarer trait.
                int rareLevel = 0;

                // Rare level 1 is a 1 in 10 chance; of those, 1 in 15 goes up to level 2 or 3
                // (upper bound exclusive).
                if (Random.Range(0, 10) == 2)
                { 
                    rareLevel = 1;

                    if (Random.Range(0, 15) == 1)
                    {
                        rareLevel = Random.Range(2, 4);
                    }
                }

                trait = LootFactory.RandomTrait(rareLevel);      
            }
            else if (_townType.Traits.Length > 0)
            {
                trait = _townType.Traits[Random.Range(0, _townType.Traits.Length)];
            }

            hero.ReceiveLoot(trait);
        }

        AddCharacter(hero, true, true);
    }

    #endregion

    #region ILocatable Methods

    /// <summary>
    /// Handles the player entering this node.
    /// </summary>
    public override void PlayerEnters()
    {
        // Everything is handled in the event view.
        _eventView.StartEvent(EventType.Town, this);
    }

    #endregion

    #region IActionable Override Methods

    /// <summary>
    /// Determines whether this node has action.
    /// </summary>
    /// <returns><c>true</c> if this node has action; otherwise, <c>false</c>.</returns>
    public override bool HasAction()
    {
        bool hasAction = false;

        // True while the player carries any idol, so idols can be turned in here.
        for (int i = 0; i < _player.Equipment.Length; i++)
        {
            if (_player.Equipment[i] != null && _player.Equipment[i].Type == EquipmentType.Idol)
            {
                hasAction = true;
                break;
            }
        }

        return hasAction;
    }

    /// <summary>
    /// Handles this node's action.
    /// </summary>
    public override void DoAction()
    {
        // A pending type change is resolved before idol turn-in; idols wait for a later action.
        if (_townTransformEvent)
        {
            _townTransformEvent = false;

            // Only a change into a kingdom plays the special event; completion is reported when
            // that event ends.
            if (this.TownType.NameKey == "TownType/Kingdom")
            {
                GameManager.Instance.SpecialEventManager.ActionComplete += OnDiscoveryComplete;
                GameManager.Instance.SpecialEventManager.DoEvent(SpecialEventManager.SpecialEventType.Kingdom, gameObject);
            }
            else
            {
                ReportActionComplete();
            }
        }
        else
        {
            // The player can turn in idols here to complete their quests.
            for (int i = 0; i < _player.Equipment.Length; i++)
            {
                if (_player.Equipment[i] != null && _player.Equipment[i].Type == EquipmentType.Idol)
                {
                    Equipment idol = _player.RemoveEquipment(i);
                    // Removed idols are handed to this town before their quest completes.
                    idol.HostNode = this;

                    if (idol.Quest != null)
                    {
                        // Each museum adds one more multiple of the base reward, e.g. 2 museums
                        // and 100 fame give 300.
                        idol.Quest.CurrentFameReward = idol.Quest.FameReward * (1 + _museumCount);
                        idol.Quest.Complete = true;
                    }
                }
            }

            ReportActionComplete();
        }
    }

    /// <summary>
    /// Called when a special event tied to this node wraps up.
    /// </summary>
    private void OnDiscoveryComplete(IActionable obj)
    {
        // Unsubscribing first keeps this handler from firing for later, unrelated special events.
        GameManager.Instance.SpecialEventManager.ActionComplete -= OnDiscoveryComplete;
        ReportActionComplete();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Called when a year passes.
    /// </summary>
    protected virtual void OnYearChanged(int currentYear)
    {
        // Respawn hero if needed.
        if (Owner == null && currentYear >= _ownerDeathYear + 16)
        {
            SpawnHero();
        }

        // Owned by player.
        if (Owner != null && Owner is Player)
        {
            // A player-owned kingdom re-checks every year, so it can revert when the player's fame
            // drops.
            if (this.TownType.NameKey == "TownType/Kingdom")
            {
                RefreshTownType();
            }
            else if (Owner.Fame >= 12000)
            {
                RefreshTownType();
            }
        }

        // Time out old mates.
        for (int i = 0; i < Mates.Count; i++)
        {
            // Mates in the first tavern-count slots leave after 5 years, the rest after 20.
            int timeoutYears = 20;

            if (i < _tavernCount)
            {
                timeoutYears = 5;
            }

            // The start year is read before the null check, so timed-out slots must be refilled by
            // RefreshMates before the next year.
            if (currentYear >= Mates[i].MateStartYear + timeoutYears)
            {
                if (Mates[i] != null)
                {
                    Destroy(Mates[i].gameObject);
                }

                Mates[i] = null;
            }
        }

        // Refills slots emptied above and trims the list to the current limit.
        RefreshMates();

        if (_townTransformEvent)
        {
            // Special action reserved for town transformations.
            GameManager.Instance.AddAction(this, 0);
        }
    }

    /// <summary>
    /// Called when a mate dies.
    /// </summary>
    /// <param name="mate">Mate.</param>
    protected void OnMateDied(Character mate)
    {
        RefreshMates();
    }

    /// <summary>
    /// Raises the new generation started event.
    /// </summary>
    public override void OnNewGenerationStarted()
    {
        base.OnNewGenerationStarted();

        RefreshMates(true);
    }

    /// <summary>
    /// Refreshes this town's mates.
    /// </summary>
    public virtual void RefreshMates(bool destroyCurrentMates= false)
    {
        // Mates can be set to null through the public setter, so the list is recreated here.
        if (Mates == null)
        {
            Mates = new List<Hero>();
        }

        int oldCount = Mates.Count;

        // Clear out the current mates.
        if (destroyCurrentMates)
        {
            for (int i = 0; i < Mates.Count; i++)
            {
                if (Mates[i] != null)
                {
                    Destroy(Mates[i].gameObject);
                }
            }

            Mates.Clear(); 
        }

        // No more than three mate slots exist whatever the limit.
        for (int i = 0; i < 3; i++)
        {
            if (i < _mateCountLimit)
            {
                // We need a full mate list based off of limit.
                if (i >= Mates.Count)
                {
                    // Padding with nulls lets slot indices line up with tavern-count and timeout
                    // rules.
                    Mates.Add(null);
                }

                // Create mates.
                if (Mates[i] == null || Mates[i].Dead)
                {
                    // Tavern slots and towns with a wonder get rare mates.
                    Mates[i] = CreateMate(i < _tavernCount || _hasWonder);
                }

            }
            else if (i < Mates.Count)
            {
                // we need to remove unnessary extras.
                if (Mates[i] != null)
                {
                    Destroy(Mates[i].gameObject);
                }

                Mates.RemoveAt(i);
                // The index steps back because RemoveAt shifts the next entry into this slot.
                i--;
            }
        }

        // Listeners only hear about a change in list length, not about individual replacements.
        if (oldCount != Mates.Count && MateCountChanged != null)
        {
            MateCountChanged(Mates.Count);
        }

        RefreshMateCountCallout();
    }

    /// <summary>
    /// Creates a mate.
    /// </summary>
    protected virtual Hero CreateMate(bool rare= false)
    {
        // Create or find a mate of an opposite gender from the player.
        bool rareGender = Random.value < 0.1f;
        Gender mateGender = Gender.Male;
        
        if ((_player.Gender == Gender.Male && rareGender == false) || (_player.Gender == Gender.Female && rareGender == true))
        {
            mateGender = Gender.Female;
        }

        Hero mate = CharacterFactory.CreateHero(mateGender, CharacterType.All);

        if (Haunted)
        {
            // Haunted towns re-roll the new mate as a ghost pirate.
            CharacterFactory.RandomizeCharacter(mate, mateGender, CharacterType.Ghost_Pirate);
        }

        mate.Initialize();
        mate.FacingLeft = true;
        mate.MateStartYear = GameManager.Instance.CurrentYear;
        mate.Died += OnMateDied;
        // Mates sit hidden under the town until they are shown by other code.
        mate.gameObject.SetActive(false);  
        mate.transform.SetParent(transform, false);
      
        // Set mate's age.
        float rareAge= Random.value;
        int age = _player.Life.Age;
       
        // About 5% are young (16 to 26), about 5% older (55 to 65), the rest within 10 years of
        // the player, capped as if the player were 60.
        if (rareAge < .05f)
        {
            age = 21 + Random.Range(-5, 6);
        }
        else if (rareAge > .95)
        {
            age = 60 + Random.Range(-5, 6);
        }
        else
        {            
            int offset = Mathf.Min(_player.Life.Age, 60);
            age = offset + Random.Range(-10, 11);
        }

        // Final age is clamped to 16 through 66 against a lifespan of 86.
        mate.Life.Initialize(86, Mathf.Clamp(age, 16, 66));

        if (!rare)
        {
            mate.HairColor = _hairColor;
            mate.Rig.SkinColor = _skinColor;
        }

        // There is a loose correlation between difficulty and mate difficulty.
        int mateDifficulty = 2;

        // The roll is 0 to 1 before generation 4 and 0 to 2 from then on; a 2 becomes -1, so the
        // offset is -1, 0 or +1.
        if (GameManager.Instance.CurrentGeneration >= 4)
        {
            mateDifficulty = 3;
        }

        mateDifficulty = Random.Range(0, mateDifficulty);

        if (mateDifficulty == 2)
        {
            mateDifficulty = -1;
        }

        int difficultyBonus = Level + mateDifficulty;

        if (rare)
        {
            difficultyBonus++;
        }

        // Difficulty is town level plus that offset (plus one if rare), clamped to 1 through 6.
        difficultyBonus = Mathf.Clamp(difficultyBonus, 1, 6);
        mate.MateDifficulty = difficultyBonus;

        // Assign mate loot requirements.
        int causeRoll = Random.Range(0, Level + 1);

        TownCulture probableCulture;
        if (causeRoll == 0)
        {
            int cultureRoll = Random.Range(0, 11);

            if (cultureRoll == 0)
            {
                probableCulture = TownCulture.Family;
            }
            else
            {
                probableCulture = TownCulture.Exploration;
            }
        }
        else if (Culture == TownCulture.Family)
        {
            probableCulture = TownCulture.Exploration;
        }
        else
        {
            probableCulture = Culture;
        }

        switch (probableCulture)
        {
            case TownCulture.Money:
                // Money scales with level plus one, e.g. difficulty 3 at level 2 asks for 3*250*3
                // = 2250.
                mate.MateRequirement = LootFactory.Create(StatBonusType.Money, difficultyBonus * 250 * (Level + 1));
                break;
            case TownCulture.Exploration:
                // Fame uses level alone, e.g. difficulty 3 at level 2 asks for 1800; at level 0
                // this is 0.
                mate.MateRequirement = LootFactory.Create(StatBonusType.Fame, difficultyBonus * 300 * Level);
                break;               
            case TownCulture.Combat:
                // Strength is floored, e.g. difficulty 3 at level 2 gives floor(3*3.5*3) = 31.
                mate.MateRequirement = LootFactory.Create(StatBonusType.Strength, Mathf.FloorToInt(difficultyBonus * 3.5f * (Level + 1)));                
                break;
            case TownCulture.Family:
                mate.MateRequirement = LootFactory.Create(EquipmentType.Baby);     
                break;
            default:
                // Challenging Loot.
                mate.MateRequirement = LootFactory.Create(StatBonusType.Strength, difficultyBonus * 5);
                break;
        }

        // Add loot to mate.
        int lootCount = Mathf.Clamp(difficultyBonus + Random.Range(-1, 2), 0, 2);

        for (int i = 0; i < lootCount; i++)
        {
            Equipment trait = null;

            if (rare)
            {
                int rareLevel = 0;

                // Rare mates get level 1 traits 1 time in 17.
                if (Random.Range(0, 17) == 2)
                {
                    rareLevel = 1;
                }

                trait = LootFactory.RandomTrait(rareLevel);
            }
            else if (_townType.Traits.Length > 0)
            {
                trait = _townType.Traits[Random.Range(0, _townType.Traits.Length)];
            }

            mate.ReceiveLoot(trait);
        }            

        return mate;
    }

    /// <summary>
    /// Opens this town's coordinates and those of its neighboring improvements, shortening their lifespans. Plays a roar sound and a fire particle effect.
    /// </summary>
    public void DestroyNeighbors()
    {
        if (HostWorldArea != null)
        {
            List<Node> neighbors = HostWorldArea.GetNeighbors(this);
            // The town's own coordinates are opened as well as the affected neighbors.
            HostWorldArea.Open(WorldAreaCoords);
            SoundEffectsController.Play(SoundType.Boss6Roar, .2f, 1f);       

            for (int i = 0; i < neighbors.Count; i++)
            {
                TownImprovement improvement = neighbors[i].GetComponent<TownImprovement>();

                // Build locations and stations are spared even when they carry an improvement with
                // a lifespan.
                if (improvement != null && improvement.Life != null && !(neighbors[i] is BuildLocation) && !(neighbors[i] is Station))
                {
                    HostWorldArea.Open(neighbors[i].WorldAreaCoords);
                    improvement.Life.Lifespan += -3000;
                }
            }
             
            PlayEffect("FX/FireParticleFX", true, 10f);

            // The callout only shows the -3000 lifespan change and is removed after half a second.
            Callout callout = GameManager.Instance.WorldCalloutHost.Add(LootFactory.Create(StatBonusType.Lifespan, -3000));
            callout.GrowUp(transform);
            Destroy(callout.gameObject, .5f);
        }
    }

    /// <summary>
    /// Refreshs the type of the town.
    /// </summary>
    public virtual void RefreshTownType()
    {
        // Get types of nodes around this town.
        NodeType[] nodeTypes = new NodeType[] 
        {
            NodeType.Farm, NodeType.Factory, NodeType.Bank, NodeType.Wonder, NodeType.Barracks, NodeType.Academy, NodeType.Stronghold, NodeType.Observatory, NodeType.Station, NodeType.Lighthouse, NodeType.Blacksmith, NodeType.District, NodeType.Tavern, NodeType.Orphanage, NodeType.Circus, NodeType.Museum, NodeType.Monument, NodeType.Cathedral, NodeType.Graveyard, NodeType.Temple, NodeType.School, NodeType.Oracle, NodeType.Guild
        };
        
        // Build a node type dictionary.
        Dictionary<NodeType, int> nodeCounts = new Dictionary<NodeType, int>();
        
        for (int i = 0; i < nodeTypes.Length; i++)
        {
            nodeCounts.Add(nodeTypes[i], 0);
        }
        
        // Build a culture dictionary.
        Dictionary<TownCulture, int> cultureCounts = new Dictionary<TownCulture, int>();
        // Assumes TownCulture values run from 0 without gaps, since each index is cast back to a
        // culture.
        int cultureCount = System.Enum.GetValues(typeof(TownCulture)).Length;
        
        for (int i = 0; i < cultureCount; i++)
        {
            cultureCounts.Add((TownCulture)i, 0);
        }

        // Count total number of surrounding nodes.
        int size = 0;

        // Count the amount of mating fame this town will produce.
        MatingFameBonus = 0;

        // Count the amount of bonus flips for each draw pile this town will provided.
        BonusCardFlips = 0;

        if (HostWorldArea != null)
        {                         
            // Count node types.
            List<Node> neighbors = HostWorldArea.GetNeighbors(this);
            
            for (int i = 0; i < neighbors.Count; i++)
            {
                // Only count town improvements.
                TownImprovement improvement = neighbors[i].GetComponent<TownImprovement>();

                // Only listed types with a TownImprovement are counted; size counts the
                // improvements that qualify.
                if (improvement != null && nodeCounts.ContainsKey(neighbors[i].type))
                {
                    // Count nodes.
                    nodeCounts[neighbors[i].type]++;
                    size++;

                    // Count culture characteristics.
                    if (cultureCounts.ContainsKey(improvement.Culture))
                    {
                        cultureCounts[improvement.Culture]++;
                    }

                    if (neighbors[i].type == NodeType.Cathedral)
                    {
                        // Count mating fame bonus.
                        MatingFameBonus += (neighbors[i] as Cathedral).MatingFameBonus;
                    }
                    else if (neighbors[i].type == NodeType.Circus)
                    {
                        // Count bonus card flips.
                        BonusCardFlips += (neighbors[i] as Circus).BonusCardFlips;
                    }
                }
            }
        }
        
        // Determine the town's main culture and level.
        TownCulture culture = TownCulture.Family;
        int level = 0;

        foreach (KeyValuePair<TownCulture, int> pair in cultureCounts)
        {
            // Strict comparison means ties go to the first culture enumerated; level is the top
            // culture count, and no improvements leaves family at level 0.
            if (level < pair.Value)
            {
                level = pair.Value;
                culture = pair.Key;                
            }
        }

        Level = level;

        // Destroy haunting if a cathedral is built.
        if (nodeCounts[NodeType.Cathedral] > 0)
        {
            // Sets the field directly so the haunt setter does not refresh the type again.
            _haunted = false;
        }

        TownType newType = null;

        if (Haunted)
        {
            // Special event, the town is haunted.
            newType = GetTownType("GhostTown");
            Level = 4;
        }
        else if (Owner == _player && _player.Fame >= 12000)
        {
            // Special event, the player has reached great fame.
            newType = GetTownType("Kingdom");
            culture = TownCulture.Fame;

            if (Level < 5)
            {
                Level = 5;
            }
        }
        else if (nodeCounts[NodeType.Station] >= 2 && nodeCounts[NodeType.Monument] >= 1 && nodeCounts[NodeType.Wonder] >= 1)
        {
            // Legendary wonders.
            newType = GetTownType("FloatingCity");
        }
        else if (nodeCounts[NodeType.Cathedral] >= 2 && nodeCounts[NodeType.Orphanage] >= 1 && nodeCounts[NodeType.Academy] >= 1)
        {
            // Cathedrals with an orphanage and academy.
            newType = GetTownType("DarkCathedral");
        }
        else if (nodeCounts[NodeType.Monument] >= 3)
        {
            // Monuments in one area.
            newType = GetTownType("GoldenShrine");
        }
        else if (nodeCounts[NodeType.School] >= 2 && nodeCounts[NodeType.Tavern] >= 1 && nodeCounts[NodeType.Museum] >= 1)
        {
            // Social buildings.
            newType = GetTownType("University");
        }
        else if (nodeCounts[NodeType.Cathedral] >= 1 && nodeCounts[NodeType.Blacksmith] >= 1 && nodeCounts[NodeType.Museum] >= 1)
        {
            // Mating key buildings.
            newType = GetTownType("KeyTower");
        }
        else if (nodeCounts[NodeType.Barracks] >= 1 && nodeCounts[NodeType.Station] >= 1 && nodeCounts[NodeType.Academy] >= 1 && nodeCounts[NodeType.Circus] >= 1)
        {
            // Combat buildings.
            newType = GetTownType("Castle");
        }
        else if (nodeCounts[NodeType.Lighthouse] >= 3)
        {
            // Site pier town.
            newType = GetTownType("Port");
        }
        else if (nodeCounts[NodeType.District] >= 1 && nodeCounts[NodeType.Farm] >= 1 && nodeCounts[NodeType.Station] >= 1)
        {
            // Money buildings.
            newType = GetTownType("Market");
        }
        else if (nodeCounts[NodeType.Observatory] >= 3)
        {
            newType = GetTownType("BuilderBay");
        }
        else if (nodeCounts[NodeType.Stronghold] >= 3)
        {
            newType = GetTownType("Keep");
        }
        else if (nodeCounts[NodeType.District] >= 1 && nodeCounts[NodeType.Tavern] >= 1 && nodeCounts[NodeType.School] >= 1)
        {
            newType = GetTownType("CharmSchool");
        }
        else if (nodeCounts[NodeType.Factory] >= 2 && nodeCounts[NodeType.Lighthouse] >= 1)
        {
            newType = GetTownType("Headquarters");
        }
        else if (nodeCounts[NodeType.District] >= 2 && nodeCounts[NodeType.Temple] >= 1)
        {
            // Family buildings.
            newType = GetTownType("Hamlet");
        }
        else if (nodeCounts[NodeType.Barracks] >= 3)
        {
            newType = GetTownType("Fort");
        }
        else if (nodeCounts[NodeType.Farm] >= 3)
        {
            newType = GetTownType("Ranch");
        }
        else if (nodeCounts[NodeType.Temple] >= 3)
        {
            newType = GetTownType("Hospital");
        }

        bool newMates = false; 

        // Any type change from a previous type flags a transform, but only special types keep the
        // flag.
        if (TownType != null && newType != TownType)
        {
            // Flag a transform event when the type changes.
            _townTransformEvent = true;
        }

        // Default types.
        if (newType != null)
        {
            newMates = true;
        }
        else
        {
            _townTransformEvent = false;

            List<string> types = new List<string>()
            {
                "Slum", "Town", "Village", "City", "Metropolis"
            };

            // Size indexes the default names, so only 0 to 4 qualifying neighbors are covered.
            newType = GetTownType(types[size]);

            // Mates are rebuilt when a town falls back from a special type to a default one.
            if (TownType != null && !types.Contains(TownType.name))
            {
                newMates = true;
            }
        }                             
        
        // Walk through this town's neighbors and set the number of mates it has.
        int mateCountLimit = 0;

        if (size > 0)
        {
            // Any qualifying neighbor grants one mate; each district and tavern adds one more, and
            // RefreshMates caps slots at three.
            mateCountLimit++;
        }

        mateCountLimit += nodeCounts[NodeType.District];
        _tavernCount = nodeCounts[NodeType.Tavern];
        mateCountLimit += _tavernCount;
        _museumCount = nodeCounts[NodeType.Museum];

        // Wonders let towns gets rare mates.
        HasMonument = nodeCounts[NodeType.Monument] > 0;       
        _hasWonder = nodeCounts[NodeType.Wonder] > 0;

        // Save culture.
        Culture = culture; 

        // Refresh the type, culture, and mates.
        TownType = newType;
        _mateCountLimit = mateCountLimit;
        RefreshMates(newMates);
    }

    /// <summary>
    /// Gets the name of this node's type.
    /// </summary>
    /// <returns>The type name.</returns>
    public override string GetTypeName()
    {
        // Because towns are procedurally generated, they need to return their procedurally generated types.
        return TownType.GetName();
    }

    /// <summary>
    /// Gets the town type from a resource directory.
    /// </summary>
    /// <returns>The town type.</returns>
    /// <param name="name">Name.</param>
    protected TownType GetTownType(string name)
    {
        // Types load from Resources by file name, so renaming an asset breaks that type.
        string path = string.Format("Nodes/Town Types/{0}", name);
        TownType townType = Resources.Load<TownType>(path);

        if (townType == null)
        {
            Debug.LogWarning("Town type not found at path: " + path);
        }

        return townType;
    }

    /// <summary>
    /// Refreshs the mate count callout.
    /// </summary>
    protected virtual void RefreshMateCountCallout()
    {
        if (_mateCountCallout != null)
        {
            // The callout follows the town's own active state, which OnEnable and OnDisable
            // refresh.
            _mateCountCallout.gameObject.SetActive(gameObject.activeSelf);
            _mateCountCallout.Text = Mates.Count.ToString();

            if (gameObject.activeSelf)
            {
                _mateCountCallout.StartTracking(transform);
            }

            // Bounce if a mate's requirements are satisfied or a monument is present.
            bool satisfied = false;

            for (int i = 0; i < Mates.Count; i++)
            {
                // Mates hold no nulls here, since refresh fills every slot; a monument makes the
                // callout bounce whenever mates exist.
                if (_player.HasLoot(Mates[i].GetMateRequirement(_player)) || HasMonument)
                {
                    satisfied = true;
                    break;
                }
            }

            if (satisfied)
            {
                _mateCountCallout.Scaler.Bounce();
            }
            else
            {
                _mateCountCallout.Scaler.Stop();
            }

            // Fade callout if there are no mates left.
            Color iconColor = _mateCountCallout.IconColor;

            if (Mates.Count > 0)
            {
                iconColor.a = 1f;
            }
            else
            {
                iconColor.a = 0.5f;
            }

            _mateCountCallout.IconColor = iconColor; 
        }
    }

    #endregion

    #region Saving and Loading

    /// <summary>
    /// Saves this node's objects.
    /// </summary>
    /// <param name="writer">The node writer.</param>
    public override void SaveObjects(BinaryWriter writer)
    {
        base.SaveObjects(writer);

        writer.Write(_haunted);
        SaveLoadManager.Write(writer, _hairColor);
        SaveLoadManager.Write(writer, _skinColor);
    }

    /// <summary>
    /// Loads this node's objects.
    /// </summary>
    /// <param name="reader">The node reader.</param>
    public override void LoadObjects(BinaryReader reader)
    {
        base.LoadObjects(reader);

        // Uses the property so type, level and mates are rebuilt from the loaded haunt flag.
        Haunted = reader.ReadBoolean();
        _hairColor = SaveLoadManager.ReadColor32(reader);
        _skinColor = SaveLoadManager.ReadColor32(reader);
    }

    /// <summary>
    /// Saves this node's connections.
    /// </summary>
    /// <param name="writer">The node writer.</param>
    public override void SaveConnections(BinaryWriter writer)
    {
        base.SaveConnections(writer);

        // Remember owner.
        writer.Write(_owner != null);

        if (_owner != null)
        {
            writer.Write(_owner.transform.position.x);
            writer.Write(_owner.transform.position.y);
            // Owners are stored by node position and character index, so a node may hold at most
            // 256 characters.
            writer.Write((byte)_owner.HostNode.Characters.IndexOf(_owner));
        }
        else
        {
            // The death year is stored in 16 bits, so years outside the short range do not
            // round-trip.
            writer.Write((short)_ownerDeathYear);
        }

        // Remember mates.
        writer.Write((byte)Mates.Count);

        for (int i = 0; i < Mates.Count; i++)
        {
            Mates[i].Save(writer);
        }
    }

    /// <summary>
    /// Loads this node's connections.
    /// </summary>
    /// <param name="reader">The node reader.</param>
    public override void LoadConnections(BinaryReader reader)
    {
        base.LoadConnections(reader);

        // Link owner.
        bool hasOwner = reader.ReadBoolean();

        if (hasOwner)
        {
            Vector2 location;
            location.x = reader.ReadSingle();
            location.y = reader.ReadSingle();

            Node node = GameManager.Instance.World.GetNode(location);

            byte index = reader.ReadByte();
            // The owner node must already hold its loaded characters for this index to resolve.
            Owner = node.Characters[index];
        }
        else
        {
            _ownerDeathYear = reader.ReadInt16();
        }

        // Create mates, in place of those the loaded haunt flag made.
        for (int i = 0; i < Mates.Count; i++)
        {
            if (Mates[i] != null)
            {
                Destroy(Mates[i].gameObject);
            }
        }

        Mates.Clear();

        byte count = reader.ReadByte();
        
        for (int i = 0; i < count; i++)
        {
            Hero mate = CharacterFactory.CreateHero();
            mate.Load(reader);
            mate.Died += OnMateDied;
            mate.gameObject.SetActive(false);  
            mate.transform.SetParent(transform, false);           
            Mates.Add(mate);
        }

        // Always refresh the town type after loading connections.
        RefreshTownType();
        // Loading rebuilds the type from neighbors, which would otherwise raise a spurious
        // transform.
        _townTransformEvent = false;
    }

    #endregion
}
