/*
 * A ScriptableObject asset that holds one sprite array per character rig part, so a full look can
 * be stored as a project asset and swapped as a unit. GetPartSprites and SetPartSprites translate
 * a CharacterRigPart value into the matching field, so callers can read or replace a part's sprite
 * set without naming each field. Each of the eighteen fields has its own case in both switches.
 * The inspector groups come from the Space attributes.
 */
using UnityEngine;

/// <summary>
/// CreateAssetMenu adds an entry under the editor's Assets &gt; Create menu, so designers make new
/// skins as assets rather than in code.
/// </summary>
[CreateAssetMenu(menuName = "Hero Generations/Character Skin")]
public class CharacterSkin : ScriptableObject {


    /// <summary>
    /// Space only inserts a visual gap in the Unity inspector and has no effect at runtime.
    /// </summary>
    [Space]
    public Sprite[] Face_Markings;

    [Space]
    public Sprite[] Facial_Hair;

    [Space]
    public Sprite[] Head;

    [Space]
    public Sprite[] Nose;

    [Space]
    public Sprite[] Hair;
    public Sprite[] Hair_Back;

    [Space]
    public Sprite[] Torso;
    [Space]
    public Sprite[] Waist;

    public Sprite[] Arm_Back;
    public Sprite[] Arm_Front;

    [Space]
    public Sprite[] Elbow_Back;
    public Sprite[] Elbow_Front;

    [Space]
    public Sprite[] Leg_Back;
    public Sprite[] Leg_Front;

    [Space]
    public Sprite[] Ear;

    public Sprite[] Eyes_Neutral;

    [Space]
    public Sprite[] Eyes_Closed;

    [Space]
    public Sprite[] Mouth_Neutral;

    /// <summary>
    /// Returns the array stored for the requested part. It hands back the field's own array
    /// reference, so changing an element of the result changes the asset's data for every user of
    /// this skin.
    /// </summary>
    public Sprite[] GetPartSprites(CharacterRigPart part)
    {
        // Stays null for a part with no case below, so callers must check for null as well as for
        // an empty array.
        Sprite[] sprites = null;

        switch (part)
        {
            case CharacterRigPart.Arm_Back:
                sprites = Arm_Back;
                break;
            case CharacterRigPart.Arm_Front:
                sprites = Arm_Front;
                break;
            case CharacterRigPart.Ear:
                sprites = Ear;
                break;
            case CharacterRigPart.Elbow_Back:
                sprites = Elbow_Back;
                break;
            case CharacterRigPart.Elbow_Front:
                sprites = Elbow_Front;
                break;
            case CharacterRigPart.Eyes_Neutral:
                sprites = Eyes_Neutral;
                break;
            case CharacterRigPart.Eyes_Closed:
                sprites = Eyes_Closed;
                break;
            case CharacterRigPart.Face_Markings:
                sprites = Face_Markings;
                break;
            case CharacterRigPart.Facial_Hair:
                sprites = Facial_Hair;
                break;
            case CharacterRigPart.Hair:
                sprites = Hair;
                break;
            case CharacterRigPart.Hair_Back:
                sprites = Hair_Back;
                break;
            case CharacterRigPart.Head:
                sprites = Head;
                break;
            case CharacterRigPart.Leg_Back:
                sprites = Leg_Back;
                break;
            case CharacterRigPart.Leg_Front:
                sprites = Leg_Front;
                break;
            case CharacterRigPart.Mouth_Neutral:
                sprites = Mouth_Neutral;
                break;
            case CharacterRigPart.Nose:
                sprites = Nose;
                break;
            case CharacterRigPart.Torso:
                sprites = Torso;
                break;
            case CharacterRigPart.Waist:
                sprites = Waist;
                break;
        }

        // Unity serializes an empty array for a public field, so an unfilled part in a saved asset
        // usually comes back as a zero-length array rather than null.
        return sprites;
    }

    /// <summary>
    /// Replaces the whole array for a part by storing the caller's reference. It does not copy it.
    /// A part with no case is ignored without error.
    /// </summary>
    public void SetPartSprites(CharacterRigPart part, Sprite[] sprites)
    {
        // Each case must stay in step with GetPartSprites. Otherwise a sprite set written for a
        // part could not be read back.
        switch (part)
        {
            case CharacterRigPart.Arm_Back:
                Arm_Back = sprites;
                break;
            case CharacterRigPart.Arm_Front:
                Arm_Front = sprites;
                break;
            case CharacterRigPart.Ear:
                Ear = sprites;
                break;
            case CharacterRigPart.Elbow_Back:
                Elbow_Back = sprites;
                break;
            case CharacterRigPart.Elbow_Front:
                Elbow_Front = sprites;
                break;
            case CharacterRigPart.Eyes_Neutral:
                Eyes_Neutral = sprites;
                break;
            case CharacterRigPart.Eyes_Closed:
                Eyes_Closed = sprites;
                break;
            case CharacterRigPart.Face_Markings:
                Face_Markings = sprites;
                break;
            case CharacterRigPart.Facial_Hair:
                Facial_Hair = sprites;
                break;
            case CharacterRigPart.Hair:
                Hair = sprites;
                break;
            case CharacterRigPart.Hair_Back:
                Hair_Back = sprites;
                break;
            case CharacterRigPart.Head:
                Head = sprites;
                break;
            case CharacterRigPart.Leg_Back:
                Leg_Back = sprites;
                break;
            case CharacterRigPart.Leg_Front:
                Leg_Front = sprites;
                break;
            case CharacterRigPart.Mouth_Neutral:
                Mouth_Neutral = sprites;
                break;
            case CharacterRigPart.Nose:
                Nose = sprites;
                break;
            case CharacterRigPart.Torso:
                Torso = sprites;
                break;
            case CharacterRigPart.Waist:
                Waist = sprites;
                break;
        }
    }

}
