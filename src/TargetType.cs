/// <summary>
/// The kinds of thing a target can be, from Money to Trait.
/// </summary>
public enum TargetType
{
    Money,
    Item,
    Lifespan,
    Strength,
    Damage,
    Trait
}
