using System;
using System.Collections.Generic;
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

    // The characters whose move has not completed yet.
    private List<Character> _moving = new List<Character>();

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
        List<Node> nodes = new List<Node>();
        for (int i = 0; i < WorldAreas.Length; i++)
        {
            nodes.AddRange(WorldAreas[i].FindNodes<Node>());
        }

        for (int i = 0; i < nodes.Count; i++)
        {
            nodes[i].OnNewGenerationStarted();
        }
    }

    public void CloseAll()
    {
        for (int i = 0; i < WorldAreas.Length; i++)
        {
            WorldAreas[i].CloseAll();
        }
    }

    /// <summary>
    /// Every character chooses its move for the turn.
    /// </summary>
    public void TurnStarted()
    {
        List<Character> characters = GetLivingCharacters();
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].Controller.RefreshPossibleMoves();
        }
    }

    /// <summary>
    /// Moves every character and raises MoveCharactersComplete once all of them have arrived. A move
    /// still running from an earlier call no longer counts.
    /// </summary>
    public void MoveCharacters()
    {
        for (int i = 0; i < _moving.Count; i++)
        {
            if (_moving[i] != null)
            {
                _moving[i].MoveComplete -= OnCharacterMoveComplete;
            }
        }

        _moving = GetLivingCharacters();
        List<Character> characters = new List<Character>(_moving);
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].MoveComplete += OnCharacterMoveComplete;
        }

        if (characters.Count == 0)
        {
            OnMoveCharactersComplete();
        }

        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].Move();
        }
    }

    void OnCharacterMoveComplete(Character character)
    {
        character.MoveComplete -= OnCharacterMoveComplete;

        if (_moving.Remove(character) && _moving.Count == 0)
        {
            OnMoveCharactersComplete();
        }
    }

    void OnMoveCharactersComplete()
    {
        if (MoveCharactersComplete != null)
        {
            MoveCharactersComplete();
        }
    }

    // The living characters of every area. A character that has left an area, or is gone, is
    // dropped from its list.
    List<Character> GetLivingCharacters()
    {
        List<Character> characters = new List<Character>();
        for (int i = 0; i < WorldAreas.Length; i++)
        {
            WorldArea area = WorldAreas[i];
            area.Characters.RemoveAll(c => c == null || c.HostWorldArea != area);
            characters.AddRange(area.Characters.FindAll(c => !c.Dead));
        }
        return characters;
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
        for (int i = 0; i < WorldAreas.Length; i++)
        {
            WorldAreas[i].SaveObjects(writer);
        }
    }

    public virtual void LoadObjects(BinaryReader reader)
    {
        for (int i = 0; i < WorldAreas.Length; i++)
        {
            WorldAreas[i].LoadObjects(reader);
        }
    }

    public virtual void SaveConnections(BinaryWriter writer)
    {
        for (int i = 0; i < WorldAreas.Length; i++)
        {
            WorldAreas[i].SaveConnections(writer);
        }
    }

    public virtual void LoadConnections(BinaryReader reader)
    {
        for (int i = 0; i < WorldAreas.Length; i++)
        {
            WorldAreas[i].LoadConnections(reader);
        }
    }
}
