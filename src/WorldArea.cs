using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One area of the world map: a grid of WorldWidth x WorldHeight nodes under its own clouds.
/// Coordinates are local to the area.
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

    protected bool _hasLairs;
    protected bool _hasDoomTower;

    public WorldBase HostWorld { get; private set; }

    public Clouds Clouds { get; private set; }

    public WorldAreaBorder Border { get; private set; }

    public List<Quest> Quests { get; private set; }

    public List<Town> Towns { get; private set; }

    public Character Boss { get; private set; }

    public bool IsDiscovered { get; private set; }

    public Vector2 Center
    {
        get { throw new NotImplementedException(); }
    }

    protected virtual void Awake()
    {
        HostWorld = transform.parent.GetComponent<WorldBase>();
        Clouds = GetComponentInChildren<Clouds>();
        Border = GetComponentInChildren<WorldAreaBorder>();
        Quests = new List<Quest>();
        Towns = new List<Town>();
        _hasLairs = true;
    }

    public virtual void Generate()
    {
        throw new NotImplementedException();
    }

    #region Placing

    public void PlaceNode(Node node, Coords coords, bool existing = false)
    {
        throw new NotImplementedException();
    }

    public void PlaceNode(NodeType type, Coords coords)
    {
        PlaceNode(NodeFactory.CreateNode(type), coords);
    }

    protected List<Node> PlaceNodesRandomly(NodeType type, int count)
    {
        throw new NotImplementedException();
    }

    protected void PlaceRuinsRandomly(int count)
    {
        throw new NotImplementedException();
    }

    protected void PlaceForestsRandomly(int count)
    {
        throw new NotImplementedException();
    }

    protected void SpawnThunderstormsRandomly(int count)
    {
        throw new NotImplementedException();
    }

    public void SpawnBoss()
    {
        throw new NotImplementedException();
    }

    public Character CreateBoss()
    {
        throw new NotImplementedException();
    }

    #endregion

    #region Grid

    public Coords PositionToCoords(Vector3 position)
    {
        throw new NotImplementedException();
    }

    public Vector3 CoordsToPosition(int x, int y)
    {
        throw new NotImplementedException();
    }

    public bool InRange(Coords coords)
    {
        return coords.x >= 0 && coords.x < WorldWidth && coords.y >= 0 && coords.y < WorldHeight;
    }

    public Node GetNodeAt(Coords coords)
    {
        throw new NotImplementedException();
    }

    public Node GetNodeAt(Vector2 position)
    {
        throw new NotImplementedException();
    }

    public List<Node> FindNodes(NodeType type)
    {
        throw new NotImplementedException();
    }

    public List<T> FindNodes<T>() where T : Node
    {
        throw new NotImplementedException();
    }

    public List<Node> GetNeighbors(Node node)
    {
        throw new NotImplementedException();
    }

    #endregion

    #region Fog

    public void Open(Coords coords)
    {
        throw new NotImplementedException();
    }

    public void OpenNeighbors(Coords coords)
    {
        throw new NotImplementedException();
    }

    public void OpenAll()
    {
        throw new NotImplementedException();
    }

    public void CloseAll()
    {
        throw new NotImplementedException();
    }

    public void RevealTowns(bool openNeighbors)
    {
        throw new NotImplementedException();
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

    public void AddCharacter(Character character, bool initialize)
    {
        throw new NotImplementedException();
    }

    public void RemoveCharacter(Character character)
    {
        throw new NotImplementedException();
    }

    #endregion
}
