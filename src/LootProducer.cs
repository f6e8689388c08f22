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

    protected virtual void Awake()
    {
        throw new NotImplementedException();
    }

    public void StartProduction()
    {
        throw new NotImplementedException();
    }

    public void StopProduction()
    {
        throw new NotImplementedException();
    }

    public void Save(BinaryWriter writer)
    {
        throw new NotImplementedException();
    }

    public void Load(BinaryReader reader)
    {
        throw new NotImplementedException();
    }

    public void SaveConnections(BinaryWriter writer)
    {
        throw new NotImplementedException();
    }

    public void LoadConnections(BinaryReader reader)
    {
        throw new NotImplementedException();
    }
}
