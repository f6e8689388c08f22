using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Holds the cleared state of a node and shows the matching sprites. Its setter works before
/// Awake, since nodes set it from their own Awake.
/// </summary>
public class NodeClearedHandler : MonoBehaviour
{
    // Raised only when the node turns from uncleared to cleared.
    public event Action<Node> NodeCleared;

    public Sprite[] InitialSprites;
    public Sprite[] ClearedSprites;

    // Clears the node once the fog over it lifts, as an oasis does.
    public bool ClearedWhenFound;

    private bool _cleared;

    // Which of the sprites this node shows.
    private int _variant;

    public bool Cleared
    {
        get { return _cleared; }
        set
        {
            if (_cleared != value)
            {
                _cleared = value;
                RefreshSprite();

                if (_cleared && NodeCleared != null)
                    NodeCleared(GetComponent<Node>());
            }
        }
    }

    public void Initialize()
    {
        if (InitialSprites != null && InitialSprites.Length > 0)
        {
            _variant = UnityEngine.Random.Range(0, InitialSprites.Length);
        }

        RefreshSprite();
    }

    void Update()
    {
        if (ClearedWhenFound && !_cleared)
        {
            Node node = GetComponent<Node>();
            Cleared = node.HostWorldArea.Clouds.IsOpen(node.WorldAreaCoords);
        }
    }

    void RefreshSprite()
    {
        Sprite[] sprites = _cleared ? ClearedSprites : InitialSprites;
        if (sprites != null && sprites.Length > 0)
        {
            GetComponent<SpriteRenderer>().sprite = sprites[Mathf.Min(_variant, sprites.Length - 1)];
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(_cleared);
        writer.Write((byte)_variant);
    }

    public void Load(BinaryReader reader)
    {
        _cleared = reader.ReadBoolean();
        _variant = reader.ReadByte();
        RefreshSprite();
    }
}
