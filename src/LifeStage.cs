// Used as an index into the life stage tables and saved as a byte.
public enum LifeStage
{
    Child = 0,
    Youth,
    Adult,
    Elderly,
    Sage
}
