using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays the special event scenes. Each DoEvent ends with ActionComplete, and so does the
/// new-generation action.
/// </summary>
public class SpecialEventManager : MonoBehaviour, IActionable
{
    public enum SpecialEventType
    {
        SpiritStatue,
        CaveOfLegend,
        Eruption,
        Kingdom,
        Airship1
    }

    public event Action<IActionable> ActionComplete;

    public bool HasAction()
    {
        throw new NotImplementedException();
    }

    public void DoAction()
    {
        throw new NotImplementedException();
    }

    public void DoEvent(SpecialEventType type, GameObject target)
    {
        throw new NotImplementedException();
    }

    public void Save(BinaryWriter writer)
    {
        throw new NotImplementedException();
    }

    // The version is the save file's; Load reads what Save wrote for that version.
    public void Load(BinaryReader reader, int version)
    {
        throw new NotImplementedException();
    }
}
