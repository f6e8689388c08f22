// Saved as one byte, so the order must stay as it is.
public enum StatBonusType
{
    None = 0,
    Strength,
    Damage,
    Armor,
    Fame,
    Money,
    Gold,
    Lifespan
}
