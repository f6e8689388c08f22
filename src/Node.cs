/*
 * Represents one tile of a world area and holds the characters and loot hosts that stand on it,
 * layering their sorting orders above the node's own renderer. Subclasses override the virtual
 * hooks for naming, descriptions, actions and discovery. Results go out through the Destroyed,
 * Initialized, LootChanged and ActionComplete events. Saving uses two passes that must be read
 * back in the same order. SaveObjects writes component state, characters tagged with a type byte,
 * and loot. SaveConnections then writes cross-references such as the quest index, which
 * LoadConnections resolves once the objects exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using I2.Loc;
using UnityEngine;

// Represents any object that may be found on an area of the world map.
// Since other node types derive from this class, and it is also used directly
// for plain ground tiles, it is not abstract.
[DisallowMultipleComponent]
public class Node : MonoBehaviour, IActionable
{
    /// <summary>
    /// Raised from OnDestroy with this node, so listeners can drop their references to it.
    /// </summary>
    public event Action<Node> Destroyed;
    public event Action<Node> Initialized;
    public event Action LootChanged;
    public event Action<IActionable> ActionComplete;
    
	// The type of this node.
    public NodeType type;

    // Determines if a player character can enter the bonus map.
    public bool Enterable;

    // Used to determine if the node's name should replace the
    // node type name in the description. e.g. "Stone Wall"
    // instead of "Stone Wall Rock"
    public bool TownImprovement;

    // The renderer attached to the instance's gameobject.
    public SpriteRenderer Renderer { get; private set; }

    // Convenient interface for changing the sorting order
    public virtual int SortingOrder {
        // Reads and writes the renderer directly, so it only works after Awake has cached
        // Renderer.
        get { return Renderer.sortingOrder; }
        set { Renderer.sortingOrder = value; }
    }

    private WorldArea _hostWorldArea;
	// The parent world area to which this node belongs.
    public WorldArea HostWorldArea { 
        get { return _hostWorldArea; }
        set { _hostWorldArea = value; }
    }

    /* Characters currently located at this node */
    public List<Character> Characters { get; private set; }

    public List<LootHost> LootHosts { get; private set; }

	// The coordinates within the world area for this node.
    public Coords WorldAreaCoords { 
        // Computed from the current transform position on every call, so it needs HostWorldArea to
        // be set.
        get { return HostWorldArea.PositionToCoords(transform.position); }
    }
    
    protected virtual string Description { get; set; }
    
    // Language key for this node's name
    public string NameKey;
    
    // Language key for this node's description
    public string DescriptionKey; 
    
    public Scaler Scaler { get; set; }

    // The quest that this node corresponds to, if any.
    public Quest Quest { get; set; }

    /// <summary>
    /// Creates the character and loot lists here, so every method that uses them needs Awake to
    /// have run first.
    /// </summary>
    protected virtual void Awake()
    {
        Renderer = GetComponent<SpriteRenderer>();
        Scaler = GetComponent<Scaler>();
        
        Characters = new List<Character>();
        LootHosts = new List<LootHost>();
        
        // Placeholder name before it is properly initialized
        name = NameFactory.GenerateName(NameType.HEROLAST);
    }
    
    /// <summary>
    /// The base version only raises Initialized; overrides can do their setup and then call this to
    /// notify listeners.
    /// </summary>
    public virtual void Initialize()
    {
        if (null != Initialized)
            Initialized(this);        
    }
    
    protected virtual void Start()
    {
        // Blank tiles get a random decoration sprite from the host area's skin; HostWorldArea must
        // be set and EmptyDetails must not be empty by the time Start runs.
        if (type == NodeType.Blank)
        {
            // Randomly assign a sprite to the node
            var skin = HostWorldArea.Skin;
            Renderer.sprite = skin.EmptyDetails[
                UnityEngine.Random.Range(0, skin.EmptyDetails.Length)
            ];
        }
    }
    
    protected virtual void OnDestroy()
    {
        if (null != Destroyed)
            Destroyed(this);
    }
    
    // Combines the node's name with its type name, unless the node
    // is a town improvement.
    public virtual string GetName()
    {
        // Town improvements return only the localized type name, so their own name is ignored.
        string nodeTypeName = GetTypeName();
        if (!TownImprovement)
        {
            try
            {
                // For example, with a template of "{0} {1}", a name of "Ash" and a type name of
                // "Rock", the result is "Ash Rock".
                nodeTypeName = 
                    string.Format(ScriptLocalization.Get("Name Type Template"), name, nodeTypeName);
            }
            catch (FormatException ex)
            {
                // When formatting fails, the warning is logged and the plain type name is
                // returned.
                Debug.LogWarning(ex.Message 
                    + "\nNode name format failed. Type == " + type
                    + ", Key == " + NameKey + ", Name Template == " + nodeTypeName);
            }
        }
        return nodeTypeName;
    }
    
    public virtual string GetTypeName()
    {
        return ScriptLocalization.Get(NameKey);
    }
    
    public string GetDescription()
    {
        string description = ScriptLocalization.Get(DescriptionKey);
        
        // If there are no arguments (null or empty), the localized text is returned as it is, with
        // no call to string.Format.
        string[] args = GetDescriptionArgs();
        if (null != args && args.Length > 0)
        {
            try
            {
                description = string.Format(description, args);
            }
            catch (FormatException ex)
            {
                // When formatting fails, the unformatted localized description is returned.
                Debug.LogWarning(ex.Message 
                    + "\nNode description format failed. Type == " + type
                    + ", Key == " + DescriptionKey + ", Description == " + ScriptLocalization.Get(DescriptionKey));
            }
        }
        return description; 
    }
    
    protected virtual string[] GetDescriptionArgs()
    {
        return null;
    }
    
    public virtual void OnDiscovered()
    {
        if (Quest != null)
        {
            // The effect plays only the first time the quest is discovered; later calls just set
            // Discovered to true again.
            if (!Quest.Discovered)
            {
                PlayEffect();
            }
            
            Quest.Discovered = true;
        }
    }
    
    public virtual GameObject PlayEffect(
            string fxpath = "FX/QuestDiscoveredFX", 
            bool destroyOnComplete = true, 
            float destroyTime = 1.5f) {       
        
        // Loads the prefab from Resources each time and parents it to this node, so it moves with
        // the node and is destroyed along with it.
        GameObject effect = (GameObject)Instantiate(Resources.Load(fxpath));
        effect.transform.position = transform.position;
        effect.transform.SetParent(transform);
        // The +100 offset draws the effect above the node and above the first few characters,
        // which sit at +0, +30, +60 and so on.
        effect.GetComponent<Renderer>().sortingOrder = SortingOrder + 100;
        
        // When destroyOnComplete is false, the caller owns the returned effect and must remove it.
        if (destroyOnComplete)
        {
            Destroy(effect, destroyTime);
        }
        
        return effect;
    }
    
    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
        
        // Pass it through to the characters here too, since Player is not their child.
        for (int i = 0; i < Characters.Count; i++)
        {
            // Null entries are skipped.
            if (Characters[i] != null && !(Characters[i] is Player))
            {
                Characters[i].gameObject.SetActive(value);
            }
        }
    }
    
    public override string ToString()
    {
        return string.Format("{0}: Name={1}, Coords={2}", base.ToString(), name, WorldAreaCoords);
    }
    
    // Tells if the character is allowed to move to this node
    public virtual bool CharacterCanMoveTo(Character character)
    {
        // Border tiles block everyone. BorderPath tiles block everyone except the Player.
        return (type != NodeType.Border) 
            && ((character is Player) 
                || (type != NodeType.BorderPath));
    }   
    
    // Does the node have an action 
    public virtual bool HasAction()
    {
        return false;
    }
    
    // Do the action and report back to the ActionHandler via ActionComplete
    public virtual void DoAction()
    {
        // The base action finishes at once, so the handler that listens to ActionComplete is not
        // left waiting.
        ReportActionComplete();
    }

    // Allow subclasses to report back to the ActionHandler
    protected void ReportActionComplete()
    {
        if (null != ActionComplete)
            ActionComplete(this);
    }
    
    public virtual void PlayerEnters() {}

    public LootHost AddLoot(Loot loot)
    {
        // Wraps the loot in a new host and adds it through the overload below, so the same checks
        // and event apply to it.
        var lootHost = LootFactory.CreateHost(loot);
        AddLoot(lootHost);

        return lootHost;
    }

    public void AddLoot(LootHost lootHost)
    {
        // Hosts that are null, have no loot, or are already listed are ignored, and no event is
        // raised for them.
        if (lootHost && lootHost.Loot && !LootHosts.Contains(lootHost))
        {
            LootHosts.Add(lootHost);
            // Passing false keeps the host's local offset instead of its world position when it is
            // reparented under the node.
            lootHost.transform.SetParent(transform, false);
            lootHost.Renderer.sortingOrder = SortingOrder + 500;
            lootHost.Loot.HostNode = this;
            
            if (null != LootChanged)
                LootChanged();
        }
    }
    
    public void RemoveLoot(Loot loot)
    {
        // Only the first host holding this loot is removed.
        for (int i = 0; i < LootHosts.Count; i++)
        {
            if (LootHosts[i].Loot == loot)
            {
                RemoveLoot(i);
                break;
            }
        }
    }
    
    public void RemoveLoot(LootHost lootHost)
    {
        // IndexOf returns -1 for an unknown host, and the range check in RemoveLoot(int) then
        // ignores it.
        RemoveLoot(LootHosts.IndexOf(lootHost));
    }
    
    public void RemoveLoot(int index)
    {
        if (index >= 0 && index < LootHosts.Count)
        {
            // The loot is unlinked from this node before its host object is destroyed and the
            // entry is removed from the list.
            LootHosts[index].Loot.HostNode = null;
            Destroy(LootHosts[index].gameObject);
            LootHosts.RemoveAt(index);
            if (null != LootChanged)
                LootChanged();
        }
    }
    
    public void AddContents(Node sourceNode)
    {
        // The source node's lists are not cleared here. HostNode is reassigned for every character
        // in the merged list, including the ones that were already on this node.
        Characters.AddRange(sourceNode.Characters);
        for (int i = 0; i < Characters.Count; i++)
        {
            Characters[i].HostNode = this;
        }
        RefreshCharacterSortingOrders();
        
        for (int i = 0; i < sourceNode.LootHosts.Count; i++)
        {
            // Loot goes through AddLoot, which reparents each host to this node and skips
            // duplicates.
            AddLoot(sourceNode.LootHosts[i]);
        }
    }
    
    public void AddCharacter(Character character, bool moveCharacter=false, bool initialize=true)
    {
        // A character that is already present is not registered again, but the sorting orders are
        // still refreshed.
        if (!Characters.Contains(character))
        {
            Characters.Add(character);
            character.HostNode = this;
            // The Player always stays active. Other characters follow the node's own active state.
            character.gameObject.SetActive(character is Player || gameObject.activeSelf);
            HostWorldArea.AddCharacter(character, initialize);
            
            if (moveCharacter)
            {
                character.transform.position = transform.position;
                // Besides snapping the position, this also sets the controller's target to this
                // node.
                character.Controller.TargetNode = this;
            }
        }
        
        RefreshCharacterSortingOrders();
    }
    
    public void RemoveCharacter(Character character)
    {
        // Re-sorting afterwards closes the gap left by the removed character. Its HostNode is not
        // cleared here.
        Characters.Remove(character);
        RefreshCharacterSortingOrders();
    }
    
    private void RefreshCharacterSortingOrders()
    {
        for (int i = 0; i < Characters.Count; i++)
        {
            // The Player is always placed at +300. Other characters step up by 30 each. For
            // example, with SortingOrder 10 and the list [fodder, Player, hero], the orders are
            // 10, 310 and 70.
            int characterSortingOrder = SortingOrder + (30 * i);
            if (Characters[i] is Player)
                characterSortingOrder = SortingOrder + 300;
            
            Characters[i].SortingOrder = characterSortingOrder;
        }
    }
    
    public virtual void OnNewGenerationStarted()
    {    
    }
    
    public virtual void SaveObjects(BinaryWriter writer)
    {
        // Lifespan
        var lifespan = GetComponent<LifespanTracker>();
        // Each component block is written only if the component exists. LoadObjects makes the same
        // GetComponent checks, so both sides must see the same components.
        if (lifespan != null)
        {      
            lifespan.Save(writer);
        }
        
        // NodeCleared
        var nodeClearedHandler = GetComponent<NodeClearedHandler>();
        if (nodeClearedHandler != null)
        {      
            nodeClearedHandler.Save(writer);
        }
        
        // LootProducer
        var lootProducer = GetComponent<LootProducer>();
        if (lootProducer != null)
        {      
            lootProducer.Save(writer);
        }
        
        // Write out the character info
        Characters.RemoveAll(c => c == null);
        // Null characters are removed first so that the count matches the loop below. The count is
        // stored in one byte, so it must stay at 255 or below to be read back the same.
        writer.Write((byte)Characters.Count);
        for (int i = 0; i < Characters.Count; i++)
        {
            // Keep track of the character type so we can create the proper type when loading.
            byte characterType = 0;

            // The first matching check sets the tag. Player is tested before Hero, and IsBoss is
            // tested only if neither matches. Any other character keeps tag 0.
            if (Characters[i] is Player)
            {
                characterType = 1;
            }
            else if (Characters[i] is Hero)
            {
                characterType = 2;
            }
            else if (Characters[i].IsBoss)
            {
                characterType = 3;
            }
            else if (Characters[i] is Thunderstorm)
            {
                characterType = 4;
            }
    
            writer.Write(characterType);
            Characters[i].Save(writer);
        }
        
        // The loot count is also a single byte, followed by one LootFactory record per host.
        writer.Write((byte)LootHosts.Count);
        for (int i = 0; i < LootHosts.Count; i++)
        {
            LootFactory.Save(LootHosts[i].Loot, writer);
        }
    }
    
    public virtual void LoadObjects(BinaryReader reader)
    {            
        // Lifespan
        var lifespan = GetComponent<LifespanTracker>();
        if (lifespan != null)
        {      
            lifespan.Load(reader);
        }
        
        // NodeCleared
        var nodeClearedHandler = GetComponent<NodeClearedHandler>();
        if (nodeClearedHandler != null)
        {      
            nodeClearedHandler.Load(reader);
        }
        
        // LootProducer
        var lootProducer = GetComponent<LootProducer>();
        if (lootProducer != null)
        {      
            lootProducer.Load(reader);
        }
        
        byte numberOfCharacters = reader.ReadByte();
        for (int i = 0; i < numberOfCharacters; i++)
        {          
            byte characterType = reader.ReadByte();
            
            Character character = null;
            switch (characterType)
            {
                case 0:
                    // Tag 0 is rebuilt as a new fodder character, and character.Load then restores
                    // its saved state.
                    character = CharacterFactory.CreateFodder(CharacterType.All, 1);
                    break;
                case 1:
                    // The Player is not created; the existing GameManager player is reused.
                    character = GameManager.Instance.Player;
                    break;
                case 2:
                    character = CharacterFactory.CreateHero(CharacterType.All, true);
                    break;
                case 3:
                    character = HostWorldArea.CreateBoss();
                    break;
                case 4:
                    character = CharacterFactory.CreateThunderstorm();
                    break;
                default:
                    // An unknown tag only logs a warning, and no character is added for it.
                    Debug.LogWarning("Loaded characterType is invalid: " + characterType);
                    break;
            }
            if (character != null)
            {
                // The character is moved onto this node, and initialize is passed as false to the
                // world area. Its saved state is loaded after it is attached.
                AddCharacter(character, true, false);
	            character.Load(reader);
            }
        }
        
        byte numberOfLoot = reader.ReadByte();
        for (int i = 0; i < numberOfLoot; i++)
        {
            var loot = LootFactory.Load(reader);
            // A null loot record from LootFactory.Load is skipped.
            if (loot != null)
            {
                AddLoot(loot);
            }
        }
    }    

    public virtual void SaveConnections(BinaryWriter writer)
    {   
        var lootProducer = GetComponent<LootProducer>();
        if (lootProducer != null)
        {      
            lootProducer.SaveConnections(writer);
        }
        
        // These references are written in the same order that LoadConnections reads them back:
        // loot producer, then characters, then loot, then the quest.
        for (int i = 0; i < Characters.Count; i++)
        {
            Characters[i].SaveConnections(writer);
        }
        for (int i = 0; i < LootHosts.Count; i++)
        {
            LootHosts[i].Loot.SaveConnections(writer);
        }

        // Save the quest
        writer.Write(Quest != null);
        if (Quest != null)
        {
            writer.Write(GameManager.Instance.QuestManager.GetQuestIndex(Quest));
        }
    }
    
    public virtual void LoadConnections(BinaryReader reader)
    {        
        var lootProducer = GetComponent<LootProducer>();
        if (lootProducer != null)
        {      
            lootProducer.LoadConnections(reader);
        }
        
        for (int i = 0; i < Characters.Count; i++)
        {
            Characters[i].LoadConnections(reader);
        }
        for (int i = 0; i < LootHosts.Count; i++)
        {
            LootHosts[i].Loot.LoadConnections(reader);
        }

        // Load the quest
        bool hasQuest = reader.ReadBoolean();
        if (hasQuest)
        {
            // The index is resolved through the QuestManager, so quests must already be loaded
            // when connections are read.
            Quest = GameManager.Instance.QuestManager.GetQuestAt(reader.ReadByte());
        }
    }

}
