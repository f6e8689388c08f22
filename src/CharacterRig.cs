/*
 * Shows a character as named child sprite renderers, keeps their skin and hair tints, and blinks
 * the closed-eye part. It also turns the look into compact arrays or a binary stream and back.
 * Parts maps each CharacterRigPart to its renderer and is built on first use; every other member
 * goes through GetPart, so parts the rig lacks are skipped. IndexOf flattens sprite indices across
 * Skins and SpriteAt expands them again, so saving and loading need the same Skins in the same
 * order. Setters that change the look raise Changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The sprite parts of a character's body, with their skin and hair tints. Each part is a child
/// SpriteRenderer named after its CharacterRigPart. A part's sprite index counts through the part's
/// sprites in Skins, one skin after another.
/// </summary>
public class CharacterRig : MonoBehaviour
{
    /// <summary>
    /// These parts are tinted with HairColor.
    /// </summary>
    private static readonly CharacterRigPart[] _hairParts = { CharacterRigPart.Hair, CharacterRigPart.Hair_Back, CharacterRigPart.Facial_Hair };
    /// <summary>
    /// These parts are tinted with SkinColor. Parts in neither list keep their own colour.
    /// </summary>
    private static readonly CharacterRigPart[] _skinParts = { CharacterRigPart.Head, CharacterRigPart.Nose, CharacterRigPart.Ear, CharacterRigPart.Arm_Back, CharacterRigPart.Arm_Front, CharacterRigPart.Elbow_Back, CharacterRigPart.Elbow_Front };

    // Raised on any change of appearance.
    public event Action Changed;

    /// <summary>
    /// The order of the skins sets the flattened sprite indices, so reordering them changes what
    /// saved indices mean.
    /// </summary>
    public CharacterSkin[] Skins = new CharacterSkin[0];

    [SerializeField]
    private Color _hairColor = Color.white;
    [SerializeField]
    private Color _skinColor = Color.white;
    [SerializeField]
    private bool _blinkingOn = true;

    private Dictionary<CharacterRigPart, SpriteRenderer> _parts;
    /// <summary>
    /// Seconds left until the current blink ends. Each countdown is drawn from 2 to 5 seconds.
    /// </summary>
    private float _blinkTime;

    private void Awake()
    {
        // Each rig starts with its own random countdown.
        _blinkTime = UnityEngine.Random.Range(2f, 5f);
    }

    private void Update()
    {
        // Eyes close for a moment every few seconds.
        SpriteRenderer closedEyes = GetPart(CharacterRigPart.Eyes_Closed);

        if (closedEyes != null)
        {
            _blinkTime -= Time.deltaTime;
            // The eyes show closed during the last 0.15 s of each countdown. For example, a 3 s
            // countdown shows them open for 2.85 s, then closed until it reaches 0 and restarts.
            closedEyes.enabled = _blinkingOn && _blinkTime < 0.15f;

            if (_blinkTime <= 0f)
            {
                _blinkTime = UnityEngine.Random.Range(2f, 5f);
            }
        }
    }

    public Color HairColor
    {
        get { return _hairColor; }
        set
        {
            _hairColor = value;
            Tint(_hairParts, value);
            ReportChange();
        }
    }

    public Color SkinColor
    {
        get { return _skinColor; }
        set
        {
            _skinColor = value;
            Tint(_skinParts, value);
            ReportChange();
        }
    }

    public bool BlinkingOn
    {
        get { return _blinkingOn; }
        set
        {
            _blinkingOn = value;

            // Turning blinking off hides the closed eyes at once. Turning it on waits for the next
            // blink in Update.
            SpriteRenderer closedEyes = GetPart(CharacterRigPart.Eyes_Closed);
            if (closedEyes != null && !value)
            {
                closedEyes.enabled = false;
            }
        }
    }

    // A null sprite hides the part. A rig without that part ignores it.
    public void SetPart(CharacterRigPart part, Sprite sprite)
    {
        SpriteRenderer partRenderer = GetPart(part);

        if (partRenderer != null)
        {
            partRenderer.sprite = sprite;
            ReportChange();
        }
    }

    public SpriteRenderer GetPart(CharacterRigPart part)
    {
        SpriteRenderer partRenderer;
        // TryGetValue leaves null for a missing part, which callers read as the rig having no such
        // part.
        Parts.TryGetValue(part, out partRenderer);
        return partRenderer;
    }

    // Found on first use, as the rig may be set up while its object is still inactive.
    private Dictionary<CharacterRigPart, SpriteRenderer> Parts
    {
        get
        {
            if (_parts == null)
            {
                _parts = new Dictionary<CharacterRigPart, SpriteRenderer>();

                // Passing true includes inactive children. A renderer whose name is not a part
                // name is ignored, and when two share a name the later one wins.
                foreach (SpriteRenderer partRenderer in GetComponentsInChildren<SpriteRenderer>(true))
                {
                    CharacterRigPart part;
                    if (Enum.TryParse(partRenderer.name, out part))
                    {
                        _parts[part] = partRenderer;
                    }
                }
            }

            return _parts;
        }
    }

    // One sprite index a part, -1 for none.
    public sbyte[] GetIndices()
    {
        // Position i in the result is the part Enum.GetValues returns at i. SetParts and Load read
        // it back by casting i to the part, so the two agree while the part values run 0, 1, 2 in
        // order.
        Array parts = Enum.GetValues(typeof(CharacterRigPart));
        sbyte[] indices = new sbyte[parts.Length];

        for (int i = 0; i < parts.Length; i++)
        {
            SpriteRenderer partRenderer = GetPart((CharacterRigPart)parts.GetValue(i));
            // A part with no sprite, or with a sprite found in none of the Skins, gives -1.
            indices[i] = (sbyte)(partRenderer != null ? IndexOf((CharacterRigPart)parts.GetValue(i), partRenderer.sprite) : -1);
        }

        return indices;
    }

    public Color32[] GetColors()
    {
        Array parts = Enum.GetValues(typeof(CharacterRigPart));
        Color32[] colors = new Color32[parts.Length];

        for (int i = 0; i < parts.Length; i++)
        {
            SpriteRenderer partRenderer = GetPart((CharacterRigPart)parts.GetValue(i));
            // A missing part reads as white.
            colors[i] = partRenderer != null ? partRenderer.color : Color.white;
        }

        return colors;
    }

    public void SetParts(sbyte[] indices, Color32[] colors)
    {
        // colors must be at least as long as indices.
        for (int i = 0; i < indices.Length; i++)
        {
            CharacterRigPart part = (CharacterRigPart)i;
            SpriteRenderer partRenderer = GetPart(part);

            if (partRenderer != null)
            {
                partRenderer.sprite = SpriteAt(part, indices[i]);
                Color32 color = colors[i];
                // Alpha is forced to opaque, whatever was stored.
                color.a = 255;
                partRenderer.color = color;
            }
        }

        ReportChange();
    }

    // Shows the rig as a silhouette.
    public void BlackOut()
    {
        foreach (SpriteRenderer partRenderer in Parts.Values)
        {
            partRenderer.color = Color.black;
        }

        // The property also hides the closed eyes. It raises no Changed itself, hence the call
        // below.
        BlinkingOn = false;
        ReportChange();
    }

    public void Save(BinaryWriter writer)
    {
        sbyte[] indices = GetIndices();

        // The count goes first, as one byte, so Load knows how many indices follow.
        writer.Write((byte)indices.Length);
        for (int i = 0; i < indices.Length; i++)
        {
            writer.Write(indices[i]);
        }

        // Tints are saved from the fields, not read from the renderers, so BlackOut's black is
        // never stored.
        writer.Write((Color32)_skinColor);
        writer.Write((Color32)_hairColor);
    }

    public void Load(BinaryReader reader)
    {
        // Every stored index is read, even for a part this rig lacks, which keeps the stream in
        // step.
        int count = reader.ReadByte();

        for (int i = 0; i < count; i++)
        {
            CharacterRigPart part = (CharacterRigPart)i;
            SpriteRenderer partRenderer = GetPart(part);
            sbyte index = reader.ReadSByte();

            if (partRenderer != null)
            {
                partRenderer.sprite = SpriteAt(part, index);
            }
        }

        // The setters tint the renderers and raise Changed. The sprite changes above raise nothing
        // on their own.
        SkinColor = reader.ReadColor32();
        HairColor = reader.ReadColor32();
    }

    private void Tint(CharacterRigPart[] parts, Color color)
    {
        for (int i = 0; i < parts.Length; i++)
        {
            SpriteRenderer partRenderer = GetPart(parts[i]);

            if (partRenderer != null)
            {
                partRenderer.color = color;
            }
        }
    }

    private int IndexOf(CharacterRigPart part, Sprite sprite)
    {
        // Example: with skin A holding 3 head sprites and skin B holding 4, B's sprite at 1 gives
        // 3 + 1 = 4. A skin with no sprites for the part adds nothing to the offset, just as in
        // SpriteAt.
        int offset = 0;

        if (sprite != null)
        {
            for (int i = 0; i < Skins.Length; i++)
            {
                Sprite[] sprites = Skins[i].GetPartSprites(part);

                if (sprites != null)
                {
                    int index = Array.IndexOf(sprites, sprite);

                    if (index >= 0)
                    {
                        return offset + index;
                    }

                    offset += sprites.Length;
                }
            }
        }

        return -1;
    }

    private Sprite SpriteAt(CharacterRigPart part, int index)
    {
        // This walks the same order as IndexOf: index 4 skips A's 3 sprites, leaving 1, and
        // returns B[1]. A negative or too large index gives null, which hides the part.
        for (int i = 0; i < Skins.Length && index >= 0; i++)
        {
            Sprite[] sprites = Skins[i].GetPartSprites(part);

            if (sprites != null)
            {
                if (index < sprites.Length)
                {
                    return sprites[index];
                }

                index -= sprites.Length;
            }
        }

        return null;
    }

    private void ReportChange()
    {
        if (Changed != null)
        {
            Changed();
        }
    }
}
