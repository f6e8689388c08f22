using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A world made of the WorldArea children of this object. Area 0 is the start area, and an area's
/// index is what saved quests refer to.
/// </summary>
public class WorldBase : MonoBehaviour
{
    public event Action MoveCharactersComplete;

    public WorldArea[] WorldAreas { get; private set; }

    protected virtual void Awake()
    {
        // The areas exist from Awake on, since loading never calls Generate.
        WorldAreas = GetComponentsInChildren<WorldArea>(true);
    }

    public virtual void Generate()
    {
        for (int i = 0; i < WorldAreas.Length; i++)
        {
            WorldAreas[i].Generate();
        }
    }

    public virtual void OnNewGenerationStarted()
    {
        throw new NotImplementedException();
    }

    public void CloseAll()
    {
        for (int i = 0; i < WorldAreas.Length; i++)
        {
            WorldAreas[i].CloseAll();
        }
    }

    public void TurnStarted()
    {
        throw new NotImplementedException();
    }

    public void MoveCharacters()
    {
        throw new NotImplementedException();
    }

    public virtual Node GetNode(Vector2 position)
    {
        Node node = null;
        for (int i = 0; i < WorldAreas.Length && node == null; i++)
        {
            node = WorldAreas[i].GetNodeAt(position);
        }
        return node;
    }

    public virtual bool IsOpen(Vector3 position)
    {
        for (int i = 0; i < WorldAreas.Length; i++)
        {
            if (WorldAreas[i].Clouds.IsOpen(position))
            {
                return true;
            }
        }
        return false;
    }

    public int GetWorldAreaIndex(WorldArea worldArea)
    {
        return Array.IndexOf(WorldAreas, worldArea);
    }

    public virtual void SaveObjects(BinaryWriter writer)
    {
        throw new NotImplementedException();
    }

    public virtual void LoadObjects(BinaryReader reader)
    {
        throw new NotImplementedException();
    }

    public virtual void SaveConnections(BinaryWriter writer)
    {
        throw new NotImplementedException();
    }

    public virtual void LoadConnections(BinaryReader reader)
    {
        throw new NotImplementedException();
    }
}
