using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Drops a copy of its Loot on its node every SpawnDelay years while producing. A SpawnDelay of 0
/// stops production.
/// </summary>
public class LootProducer : MonoBehaviour
{
    public event Action<LootHost> LootProduced;

    [SerializeField]
    private Loot _loot;
    [SerializeField]
    private int _spawnDelay;

    public Loot Loot
    {
        get { return _loot; }
        set { _loot = value; }
    }

    public int SpawnDelay
    {
        get { return _spawnDelay; }
        set { _spawnDelay = value; }
    }

    private Node _node;
    private bool _producing = true;
    private int _lastSpawnYear;
    private LootHost _producedHost;

    protected virtual void Awake()
    {
        _node = GetComponent<Node>();
        _lastSpawnYear = GameManager.Instance.CurrentYear;
        GameManager.Instance.YearChanged += OnYearChanged;
    }

    void OnDestroy()
    {
        GameManager.Instance.YearChanged -= OnYearChanged;
    }

    public void StartProduction()
    {
        _producing = true;
    }

    public void StopProduction()
    {
        _producing = false;
    }

    void OnYearChanged(int currentYear)
    {
        // One drop at a time: nothing more is made while the last one still lies on the node.
        if (_producing && _spawnDelay > 0 && _loot != null && _producedHost == null && currentYear - _lastSpawnYear >= _spawnDelay)
        {
            _lastSpawnYear = currentYear;
            _producedHost = LootFactory.CreateHost(LootFactory.Copy(_loot));
            _node.AddLoot(_producedHost);
            if (LootProduced != null)
            {
                LootProduced(_producedHost);
            }
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(_producing);
        writer.Write(_lastSpawnYear);
    }

    public void Load(BinaryReader reader)
    {
        _producing = reader.ReadBoolean();
        _lastSpawnYear = reader.ReadInt32();
    }

    /// <summary>
    /// The drop still lying on the node is kept as its index in the node's LootHosts, -1 for none.
    /// </summary>
    public void SaveConnections(BinaryWriter writer)
    {
        writer.Write(_producedHost != null ? _node.LootHosts.IndexOf(_producedHost) : -1);
    }

    public void LoadConnections(BinaryReader reader)
    {
        int index = reader.ReadInt32();
        _producedHost = index >= 0 && index < _node.LootHosts.Count ? _node.LootHosts[index] : null;
    }
}
