using System.IO;
using UnityEngine;

/// <summary>
/// Chooses where its character goes each turn. This is the game's own class; being in the global
/// namespace it is chosen over UnityEngine.CharacterController.
/// </summary>
public class CharacterController : MonoBehaviour
{
    protected Character _character;

    // The node Character.Move goes to. Null, or the host node, means staying.
    public virtual Node TargetNode { get; set; }

    protected virtual void Awake()
    {
        _character = GetComponent<Character>();
    }

    protected virtual void Start()
    {
    }

    public virtual void Initialize()
    {
    }

    public virtual void RefreshPossibleMoves(bool mustMove = false, bool includeBorderPaths = true)
    {
        throw new System.NotImplementedException();
    }

    public virtual void SaveObjects(BinaryWriter writer)
    {
    }

    public virtual void LoadObjects(BinaryReader reader)
    {
    }

    public virtual void SaveConnections(BinaryWriter writer)
    {
        throw new System.NotImplementedException();
    }

    public virtual void LoadConnections(BinaryReader reader)
    {
        throw new System.NotImplementedException();
    }
}
