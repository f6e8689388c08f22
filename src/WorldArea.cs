using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One area of the world map: a grid of WorldWidth x WorldHeight nodes under its own clouds.
/// Coordinates are local to the area, one world unit a cell.
/// </summary>
public class WorldArea : MonoBehaviour
{
    public event Action<Node> NodePlaced;
    public event Action<WorldArea> Discovered;

    public int WorldWidth;
    public int WorldHeight;

    public int Difficulty = 1;

    public int TownCount = 3;

    public WorldAreaSkin Skin;

    public AudioClip ThemeMusic;

    // The prefab of this area's boss.
    public Character BossPrefab;

    protected bool _hasLairs;
    protected bool _hasDoomTower;

    private Node[,] _nodes;

    public WorldBase HostWorld { get; private set; }

    public Clouds Clouds { get; private set; }

    public WorldAreaBorder Border { get; private set; }

    public List<Quest> Quests { get; private set; }

    public List<Town> Towns { get; private set; }

    // Every character in the area, in the order they move.
    public List<Character> Characters { get; private set; }

    private Character _boss;

    // Reads as null once the boss is dead.
    public Character Boss
    {
        get { return _boss != null && !_boss.Dead ? _boss : null; }
    }

    public bool IsDiscovered { get; private set; }

    public Vector2 Center
    {
        get { return CoordsToPosition(0, 0) + new Vector3(WorldWidth - 1, WorldHeight - 1, 0f) / 2f; }
    }

    protected virtual void Awake()
    {
        HostWorld = transform.parent.GetComponent<WorldBase>();
        Clouds = GetComponentInChildren<Clouds>();
        Border = GetComponentInChildren<WorldAreaBorder>();
        Quests = new List<Quest>();
        Towns = new List<Town>();
        Characters = new List<Character>();
        _nodes = new Node[WorldWidth, WorldHeight];
        _hasLairs = true;
    }

    /// <summary>
    /// Fills every empty cell: the border, plain ground, the towns with their build locations, the
    /// lairs and the doom tower. Nodes and towns that are already there are kept.
    /// </summary>
    public virtual void Generate()
    {
        Border.Generate();

        for (int y = 0; y < WorldHeight; y++)
        {
            for (int x = 0; x < WorldWidth; x++)
            {
                if (_nodes[x, y] == null)
                {
                    PlaceNode(NodeType.Blank, new Coords(x, y));
                }
            }
        }

        while (Towns.Count < TownCount)
        {
            Town town = (Town)PlaceNodesRandomly(NodeType.Town, 1)[0];
            Towns.Add(town);

            List<Node> neighbors = GetNeighbors(town);
            for (int i = 0; i < neighbors.Count; i++)
            {
                if (neighbors[i].type == NodeType.Blank)
                {
                    PlaceNode(NodeType.BuildLocation, neighbors[i].WorldAreaCoords);
                }
            }
        }

        if (_hasLairs)
        {
            PlaceNodesRandomly(NodeType.Lair, 2);
            Quests.Add(QuestFactory.CreateClearLairs(this));
        }

        if (_hasDoomTower)
        {
            // The tower finds its pots when it is initialized.
            PlaceNodesRandomly(NodeType.OfferingPot, 3);
            Node tower = PlaceNodesRandomly(NodeType.DoomTower, 1)[0];
            tower.Quest = QuestFactory.CreateDoomClock();
            Quests.Add(tower.Quest);
        }
    }

    #region Placing

    /// <summary>
    /// Puts the node at coords in place of the one there, which hands over its characters and loot
    /// and whether it is shown, and is destroyed. A node that already stands in the scene keeps its
    /// place there.
    /// </summary>
    public void PlaceNode(Node node, Coords coords, bool existing = false)
    {
        Node old = GetNodeAt(coords);
        if (SetNode(node, coords, !existing))
        {
            node.Initialize();

            if (NodePlaced != null)
                NodePlaced(node);

            node.SetActive(old == null || old.gameObject.activeSelf);
        }
    }

    public void PlaceNode(NodeType type, Coords coords)
    {
        PlaceNode(NodeFactory.CreateNode(type), coords);
    }

    private bool SetNode(Node node, Coords coords, bool move)
    {
        if (!InRange(coords))
        {
            Destroy(node.gameObject);
            return false;
        }

        node.HostWorldArea = this;
        if (move)
        {
            node.transform.SetParent(transform);
            node.transform.position = CoordsToPosition(coords.x, coords.y);
        }
        node.SortingOrder = (WorldHeight - coords.y) * 1000;

        Node old = _nodes[coords.x, coords.y];
        _nodes[coords.x, coords.y] = node;
        if (old != null && old != node)
        {
            node.AddContents(old);
            Destroy(old.gameObject);
        }

        return true;
    }

    /// <summary>
    /// Puts the nodes on free ground, keeping every open cell reachable when the node blocks the
    /// way.
    /// </summary>
    protected List<Node> PlaceNodesRandomly(NodeType type, int count)
    {
        List<Node> placed = new List<Node>();
        bool blocks = NodeFactory.BlocksMovement(type);

        for (int i = 0; i < count; i++)
        {
            List<Coords> free = new List<Coords>();
            foreach (Node node in _nodes)
            {
                if (node.type == NodeType.Blank && node.Characters.Count == 0)
                {
                    free.Add(node.WorldAreaCoords);
                }
            }

            if (free.Count == 0)
                break;

            Coords coords = free[UnityEngine.Random.Range(0, free.Count)];
            if (blocks)
            {
                bool[,] blocking = new bool[WorldWidth, WorldHeight];
                for (int x = 0; x < WorldWidth; x++)
                {
                    for (int y = 0; y < WorldHeight; y++)
                    {
                        blocking[x, y] = BlocksPath(_nodes[x, y]);
                    }
                }

                List<Coords> open = free.FindAll(c => KeepsPathsOpen(c, blocking));
                if (open.Count > 0)
                    coords = open[UnityEngine.Random.Range(0, open.Count)];
            }

            Node placedNode = NodeFactory.CreateNode(type);
            PlaceNode(placedNode, coords);
            placed.Add(placedNode);
        }

        return placed;
    }

    // Whether every passable cell can still reach every other once coords is blocked; blocking
    // holds the cells that block already.
    private bool KeepsPathsOpen(Coords blocked, bool[,] blocking)
    {
        bool[,] seen = new bool[WorldWidth, WorldHeight];
        Queue<Coords> queue = new Queue<Coords>();
        int passable = 0;

        foreach (Node node in _nodes)
        {
            Coords coords = node.WorldAreaCoords;
            if (coords != blocked && !blocking[coords.x, coords.y])
            {
                passable++;
                if (queue.Count == 0)
                {
                    seen[coords.x, coords.y] = true;
                    queue.Enqueue(coords);
                }
            }
        }

        int reached = 0;
        while (queue.Count > 0)
        {
            Coords coords = queue.Dequeue();
            reached++;
            for (int i = 0; i < Coords.SideCoords.Length; i++)
            {
                Coords next = coords + Coords.SideCoords[i];
                if (InRange(next) && next != blocked && !seen[next.x, next.y] && !blocking[next.x, next.y])
                {
                    seen[next.x, next.y] = true;
                    queue.Enqueue(next);
                }
            }
        }

        return reached == passable;
    }

    private bool BlocksPath(Node node)
    {
        return node.type == NodeType.Border || NodeFactory.BlocksMovement(node.type);
    }

    protected void PlaceRuinsRandomly(int count)
    {
        List<Node> ruins = PlaceNodesRandomly(NodeType.Ruin, count);
        for (int i = 0; i < ruins.Count; i++)
        {
            ruins[i].Quest.Index = ruins.Count > 1 ? i + 1 : 0;
            Quests.Add(ruins[i].Quest);
        }
    }

    protected void PlaceForestsRandomly(int count)
    {
        PlaceNodesRandomly(NodeType.Forest, count);
        Quests.Add(QuestFactory.CreateClearForests(this));
    }

    protected void SpawnThunderstormsRandomly(int count)
    {
        for (int i = 0; i < count; i++)
        {
            RandomNode().AddCharacter(CharacterFactory.CreateThunderstorm(), true, true);
        }
    }

    /// <summary>
    /// Creates the boss and puts it on a random node of the area; callers may move it on.
    /// </summary>
    public void SpawnBoss()
    {
        RandomNode().AddCharacter(CreateBoss(), true, true);
    }

    public Character CreateBoss()
    {
        _boss = Instantiate(BossPrefab);
        return _boss;
    }

    private Node RandomNode()
    {
        List<Node> ground = FindNodes(NodeType.Blank);
        return ground[UnityEngine.Random.Range(0, ground.Count)];
    }

    #endregion

    #region Grid

    public Coords PositionToCoords(Vector3 position)
    {
        Vector3 local = position - transform.position;
        return new Coords(Mathf.RoundToInt(local.x), Mathf.RoundToInt(local.y));
    }

    public Vector3 CoordsToPosition(int x, int y)
    {
        return transform.position + new Vector3(x, y, 0f);
    }

    public bool InRange(Coords coords)
    {
        return coords.x >= 0 && coords.x < WorldWidth && coords.y >= 0 && coords.y < WorldHeight;
    }

    public Node GetNodeAt(Coords coords)
    {
        return InRange(coords) ? _nodes[coords.x, coords.y] : null;
    }

    public Node GetNodeAt(Vector2 position)
    {
        return GetNodeAt(PositionToCoords(position));
    }

    public List<Node> FindNodes(NodeType type)
    {
        List<Node> found = new List<Node>();
        foreach (Node node in _nodes)
        {
            if (node != null && node.type == type)
                found.Add(node);
        }
        return found;
    }

    public List<T> FindNodes<T>() where T : Node
    {
        List<T> found = new List<T>();
        foreach (Node node in _nodes)
        {
            T match = node as T;
            if (match != null)
                found.Add(match);
        }
        return found;
    }

    // The side neighbours, west, north, east and south.
    public List<Node> GetNeighbors(Node node)
    {
        List<Node> neighbors = new List<Node>();
        Coords coords = node.WorldAreaCoords;
        for (int i = 0; i < Coords.SideCoords.Length; i++)
        {
            Node neighbor = GetNodeAt(coords + Coords.SideCoords[i]);
            if (neighbor != null)
                neighbors.Add(neighbor);
        }
        return neighbors;
    }

    #endregion

    #region Fog

    public void Open(Coords coords)
    {
        Node node = GetNodeAt(coords);
        if (node != null)
        {
            Clouds.SetOpen(coords, true);
            node.SetActive(true);
            node.OnDiscovered();
        }
    }

    public void OpenNeighbors(Coords coords)
    {
        Open(coords);
        for (int i = 0; i < Coords.SideCoords.Length; i++)
        {
            Open(coords + Coords.SideCoords[i]);
        }
    }

    public void OpenAll()
    {
        foreach (Node node in _nodes)
        {
            Open(node.WorldAreaCoords);
        }
    }

    public void CloseAll()
    {
        foreach (Node node in _nodes)
        {
            if (node != null)
            {
                Clouds.SetOpen(node.WorldAreaCoords, false);
                node.SetActive(false);
            }
        }
    }

    public void RevealTowns(bool openNeighbors)
    {
        for (int i = 0; i < Towns.Count; i++)
        {
            if (openNeighbors)
                OpenNeighbors(Towns[i].WorldAreaCoords);
            else
                Open(Towns[i].WorldAreaCoords);
        }
    }

    /// <summary>
    /// Called on every entry into the area, so it may run more than once.
    /// </summary>
    public virtual void OnDiscovered()
    {
        IsDiscovered = true;

        if (Discovered != null)
            Discovered(this);
    }

    #endregion

    #region Characters

    /// <summary>
    /// A character with no node yet is hosted on the node at its position.
    /// </summary>
    public void AddCharacter(Character character, bool initialize)
    {
        if (!Characters.Contains(character))
        {
            Characters.Add(character);
        }

        if (character.HostNode == null)
        {
            character.HostNode = GetNodeAt(character.transform.position);
        }

        if (initialize)
        {
            character.Initialize();
        }
    }

    public void RemoveCharacter(Character character)
    {
        Characters.Remove(character);
    }

    #endregion

    #region Saving and Loading

    /// <summary>
    /// Each cell is written as its node type, name and objects; the fog and the discovery come
    /// first.
    /// </summary>
    public void SaveObjects(BinaryWriter writer)
    {
        writer.Write(IsDiscovered);
        foreach (Node node in _nodes)
        {
            writer.Write(Clouds.IsOpen(node.WorldAreaCoords));
        }
        foreach (Node node in _nodes)
        {
            writer.Write((byte)node.type);
            writer.Write(node.name);
            node.SaveObjects(writer);
        }
    }

    /// <summary>
    /// Rebuilds the grid from the saved types; the nodes are not initialized, since their saved
    /// state replaces it.
    /// </summary>
    public void LoadObjects(BinaryReader reader)
    {
        IsDiscovered = reader.ReadBoolean();
        for (int x = 0; x < WorldWidth; x++)
        {
            for (int y = 0; y < WorldHeight; y++)
            {
                Clouds.SetOpen(new Coords(x, y), reader.ReadBoolean());
            }
        }

        for (int x = 0; x < WorldWidth; x++)
        {
            for (int y = 0; y < WorldHeight; y++)
            {
                Node node = NodeFactory.CreateNode((NodeType)reader.ReadByte());
                node.name = reader.ReadString();
                SetNode(node, new Coords(x, y), true);
                node.LoadObjects(reader);
                node.SetActive(Clouds.IsOpen(new Coords(x, y)));

                if (node.type == NodeType.Town)
                    Towns.Add((Town)node);
            }
        }
    }

    public void SaveConnections(BinaryWriter writer)
    {
        foreach (Node node in _nodes)
        {
            node.SaveConnections(writer);
        }
    }

    public void LoadConnections(BinaryReader reader)
    {
        foreach (Node node in _nodes)
        {
            node.LoadConnections(reader);
        }
    }

    #endregion
}
