// Runs from 0 with no gaps; Town counts cultures by casting each index back.
public enum TownCulture
{
    Family = 0,
    Exploration,
    Money,
    Combat,
    Fame
}
