/*
 * Builds characters from prefabs under Resources and gives them a random look. Create instantiates
 * the prefab and returns its component. The public Create methods then call RandomizeCharacter,
 * which picks one sprite per rig part from skins loaded by name and, for heroes, records the
 * chosen variant indices. Human looks (type All) layer the Hero skin under the child skin of the
 * chosen gender and get a random skin and hair tint. Other types take their own skin with white
 * tints.
 */
using System;
using UnityEngine;

/// <summary>
/// Creates characters from their prefabs and gives them a random look. The Create methods do not
/// initialize the character; their callers do.
/// </summary>
public static class CharacterFactory
{
    // Heroes take their body from the Hero skin, and their head, nose and hair from the skin of
    // their gender and life stage ("Male Child", "Female Adult"...). Other types have one skin each.
    private const string SkinPath = "Characters/Skins/";

    /// <summary>
    /// CreateFodder draws from this pool when asked for All. Each type has a prefab under
    /// Characters/Fodder/ named after it.
    /// </summary>
    private static readonly CharacterType[] _fodderTypes = { CharacterType.Troll, CharacterType.Ghost_Pirate };

    /// <summary>
    /// Skin tints for humans, each picked with equal odds by RandomSkinColor.
    /// </summary>
    private static readonly Color[] _skinColors =
    {
        new Color(1f, 0.87f, 0.77f),
        new Color(0.94f, 0.76f, 0.62f),
        new Color(0.8f, 0.6f, 0.45f),
        new Color(0.6f, 0.42f, 0.3f),
        new Color(0.42f, 0.28f, 0.2f)
    };

    /// <summary>
    /// Hair tints for humans, each picked with equal odds by RandomHairColor.
    /// </summary>
    private static readonly Color[] _hairColors =
    {
        new Color(0.1f, 0.08f, 0.07f),
        new Color(0.35f, 0.2f, 0.1f),
        new Color(0.6f, 0.35f, 0.15f),
        new Color(0.95f, 0.8f, 0.45f),
        new Color(0.7f, 0.25f, 0.1f)
    };

    public static void RandomizeCharacter(Character character, CharacterType type)
    {
        // A fair coin picks the gender: a Random.value below 0.5 gives Male.
        RandomizeCharacter(character, UnityEngine.Random.value < 0.5f ? Gender.Male : Gender.Female, type);
    }

    public static void RandomizeCharacter(Character character, Gender gender, CharacterType type)
    {
        character.Gender = gender;

        // All stands for a human look. Every other type has a single skin named after its enum
        // value, such as Troll.
        bool human = type == CharacterType.All;
        // Order matters here, because the loop below keeps the sprite from the last skin that has
        // any for a part.
        CharacterSkin[] skins = human
            ? new CharacterSkin[] { GetSkin("Hero"), GetSkin(gender + " " + LifeStage.Child) }
            : new CharacterSkin[] { GetSkin(type.ToString()) };
        Hero hero = character as Hero;

        foreach (CharacterRigPart part in Enum.GetValues(typeof(CharacterRigPart)))
        {
            // Headwear and every part after it in the enum stay as the prefab has them.
            if (part >= CharacterRigPart.Headwear)
            {
                continue;
            }

            Sprite sprite = null;
            int index = -1;

            // index is counted within the last skin that has sprites for the part, not across
            // skins. If no skin has any, index stays -1 and the null sprite hides the part.
            for (int i = 0; i < skins.Length; i++)
            {
                Sprite[] sprites = skins[i].GetPartSprites(part);

                if (sprites != null && sprites.Length > 0)
                {
                    index = UnityEngine.Random.Range(0, sprites.Length);
                    sprite = sprites[index];
                }
            }

            // Children grow their facial hair later.
            if (part == CharacterRigPart.Facial_Hair && human)
            {
                // index is kept, so a human hero still records the picked facial hair variant
                // while the part stays hidden.
                sprite = null;
            }

            character.Rig.SetPart(part, sprite);

            // Only these four parts carry variant indices, and non-human heroes record -1 for
            // them.
            if (hero != null && (part == CharacterRigPart.Head || part == CharacterRigPart.Facial_Hair || part == CharacterRigPart.Nose || part == CharacterRigPart.Hair))
            {
                hero.SetVariantIndex(part, human ? index : -1);
            }
        }

        // Non-humans get white, which leaves their sprites untinted.
        character.Rig.SkinColor = human ? RandomSkinColor() : Color.white;
        character.HairColor = human ? RandomHairColor() : Color.white;
    }

    public static Hero CreateHero()
    {
        // Gives a human hero of random gender with a random look.
        return CreateHero(CharacterType.All, false);
    }

    public static Hero CreateHero(Gender gender, CharacterType type)
    {
        Hero hero = Create<Hero>("Hero");
        RandomizeCharacter(hero, gender, type);
        return hero;
    }

    // A hero made for loading keeps the prefab's look; Load gives it the saved one.
    public static Hero CreateHero(CharacterType type, bool forLoad)
    {
        Hero hero = Create<Hero>("Hero");

        if (!forLoad)
        {
            RandomizeCharacter(hero, type);
        }

        return hero;
    }

    // All gives any kind of fodder.
    public static Character CreateFodder(CharacterType type, int strength)
    {
        if (type == CharacterType.All)
        {
            // Each fodder type has equal odds.
            type = _fodderTypes[UnityEngine.Random.Range(0, _fodderTypes.Length)];
        }

        Character fodder = Create<Character>("Fodder/" + type);
        // These are set before RandomizeCharacter, which touches only the gender and the look.
        fodder.IsFodder = true;
        fodder.Strength = strength;
        RandomizeCharacter(fodder, type);
        return fodder;
    }

    public static Thunderstorm CreateThunderstorm()
    {
        return Create<Thunderstorm>("Thunderstorm");
    }

    // A hero with the spirit look.
    public static Hero CreateSpiritMate(CharacterType type, int strength)
    {
        Hero mate = Create<Hero>("Hero");
        mate.Strength = strength;
        RandomizeCharacter(mate, type);
        return mate;
    }

    public static Color RandomSkinColor()
    {
        return _skinColors[UnityEngine.Random.Range(0, _skinColors.Length)];
    }

    public static Color RandomHairColor()
    {
        return _hairColors[UnityEngine.Random.Range(0, _hairColors.Length)];
    }

    public static Sprite FindLifeStageSprite(CharacterRigPart part, Gender gender, LifeStage stage, int variant)
    {
        // The skin is found by the same "Gender Stage" name RandomizeCharacter builds. variant
        // indexes that skin's own sprites for the part, and a variant outside them throws.
        return GetSkin(gender + " " + stage).GetPartSprites(part)[variant];
    }

    public static Sprite GetSprite(CharacterRigPart part, int variant)
    {
        // Same lookup, but against the Hero skin.
        return GetSkin("Hero").GetPartSprites(part)[variant];
    }

    private static CharacterSkin GetSkin(string name)
    {
        // Loaded from Resources on every call. A missing skin gives null.
        return Resources.Load<CharacterSkin>(SkinPath + name);
    }

    private static T Create<T>(string prefab) where T : Character
    {
        // GetComponent gives null if the prefab's root has no T component.
        GameObject go = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Characters/" + prefab));
        return go.GetComponent<T>();
    }
}
