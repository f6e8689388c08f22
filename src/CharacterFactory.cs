using UnityEngine;

/// <summary>
/// Creates characters from their prefabs and gives them a random look. The Create methods do not
/// initialize the character; their callers do.
/// </summary>
public static class CharacterFactory
{
    public static void RanomizeCharacter(Character character, CharacterType type)
    {
        throw new System.NotImplementedException();
    }

    public static void RanomizeCharacter(Character character, Gender gender, CharacterType type)
    {
        throw new System.NotImplementedException();
    }

    public static Hero CreateHero()
    {
        throw new System.NotImplementedException();
    }

    public static Hero CreateHero(Gender gender, CharacterType type)
    {
        throw new System.NotImplementedException();
    }

    public static Hero CreateHero(CharacterType type, bool forLoad)
    {
        throw new System.NotImplementedException();
    }

    public static Character CreateFodder(CharacterType type, int level)
    {
        throw new System.NotImplementedException();
    }

    public static Thunderstorm CreateThunderstorm()
    {
        throw new System.NotImplementedException();
    }

    public static Hero CreateSpiritMate(CharacterType type, int level)
    {
        throw new System.NotImplementedException();
    }

    public static Color RandomSkinColor()
    {
        throw new System.NotImplementedException();
    }

    public static Color RandomHairColor()
    {
        throw new System.NotImplementedException();
    }

    public static Sprite FindLifeStageSprite(CharacterRigPart part, Gender gender, LifeStage stage, int variant)
    {
        throw new System.NotImplementedException();
    }

    public static Sprite GetSprite(CharacterRigPart part, int variant)
    {
        throw new System.NotImplementedException();
    }
}
