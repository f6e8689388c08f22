/// <summary>
/// Character genders. RandomizeCharacter and MakeHeir pick one with equal odds.
/// </summary>
public enum Gender
{
    Male,
    Female
}
