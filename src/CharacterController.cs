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

    // A character with no will of its own stays where it is.
    public virtual void RefreshPossibleMoves(bool mustMove = false, bool includeBorderPaths = true)
    {
        TargetNode = _character.HostNode;
    }

    public virtual void SaveObjects(BinaryWriter writer)
    {
    }

    public virtual void LoadObjects(BinaryReader reader)
    {
    }

    // The node one step away in that direction, if the character may go there; else null.
    protected Node GetMove(Direction direction, bool includeBorderPaths)
    {
        Node result = null;
        WorldArea area = _character.HostWorldArea;

        if (area != null)
        {
            Node node = area.GetNodeAt(_character.WorldAreaCoords + direction);

            if (node != null && node.CharacterCanMoveTo(_character) && (includeBorderPaths || node.type != NodeType.BorderPath))
            {
                result = node;
            }
        }

        return result;
    }

    // The target node is saved by its world position, like the other links between objects.
    public virtual void SaveConnections(BinaryWriter writer)
    {
        writer.Write(TargetNode != null);
        if (TargetNode != null)
        {
            writer.Write(TargetNode.transform.position.x);
            writer.Write(TargetNode.transform.position.y);
        }
    }

    public virtual void LoadConnections(BinaryReader reader)
    {
        TargetNode = null;
        if (reader.ReadBoolean())
        {
            Vector2 position = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            TargetNode = _character.HostWorldArea.HostWorld.GetNode(position);
        }
    }
}
