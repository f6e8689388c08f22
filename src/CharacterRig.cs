using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The sprite parts of a character's body, with their skin and hair tints.
/// </summary>
public class CharacterRig : MonoBehaviour
{
    // Raised on any change of appearance.
    public event Action Changed;

    public Color HairColor
    {
        get { throw new NotImplementedException(); }
        set { throw new NotImplementedException(); }
    }

    public Color SkinColor
    {
        get { throw new NotImplementedException(); }
        set { throw new NotImplementedException(); }
    }

    public bool BlinkingOn
    {
        get { throw new NotImplementedException(); }
        set { throw new NotImplementedException(); }
    }

    // A null sprite hides the part.
    public void SetPart(CharacterRigPart part, Sprite sprite)
    {
        throw new NotImplementedException();
    }

    public SpriteRenderer GetPart(CharacterRigPart part)
    {
        throw new NotImplementedException();
    }

    // One sprite index a part, -1 for none.
    public sbyte[] GetIndices()
    {
        throw new NotImplementedException();
    }

    public Color32[] GetColors()
    {
        throw new NotImplementedException();
    }

    public void SetParts(sbyte[] indices, Color32[] colors)
    {
        throw new NotImplementedException();
    }

    // Shows the rig as a silhouette.
    public void BlackOut()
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
