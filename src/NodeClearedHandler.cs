using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Holds the cleared state of a node and shows the matching sprites.
/// </summary>
public class NodeClearedHandler : MonoBehaviour
{
    // Raised only when the node turns from uncleared to cleared.
    public event Action<Node> NodeCleared;

    public Sprite[] InitialSprites;
    public Sprite[] ClearedSprites;

    private bool _cleared;

    public bool Cleared
    {
        get { return _cleared; }
        set { throw new NotImplementedException(); }
    }

    public void Initialize()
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
}
