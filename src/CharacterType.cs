/// <summary>
/// Kinds of character; a lair passes All, which is 0, when it creates fodder.
/// </summary>
public enum CharacterType
{
    All = 0,
    Troll,
    Ghost_Pirate,
    SpiritMate
}
