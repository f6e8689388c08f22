/// <summary>
/// Icons MessageBox.GetIcon can give; None is the zero default.
/// </summary>
public enum IconType
{
    None = 0,
    MessageBasic,
    Heart,
    FlipCard,
    CheckMark,
    Male,
    Female
}
