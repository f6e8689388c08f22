/*
 * Checks small building blocks that need no started game: names drawn for each category, the top
 * score file, and the match between directions and coordinate offsets.
 */
using Xunit;

public class FoundationTests
{
    [Fact]
    public void NameFactoryDrawsEachCategoryFromTheNamesFile()
    {
        string male = NameFactory.GenerateName(NameType.HEROFIRST);
        string female = NameFactory.GenerateName(NameType.HEROFIRSTFEMALE);
        Assert.False(string.IsNullOrEmpty(male));
        Assert.NotEqual(male, female);
        Assert.False(string.IsNullOrEmpty(NameFactory.GenerateName(NameType.FINALBOSS)));
        // Asking for TOTAL gives the fixed text Other instead of a drawn name.
        Assert.Equal("Other", NameFactory.GenerateName(NameType.TOTAL));
    }

    [Fact]
    public void TopScoreSurvivesARoundTripAndIsZeroWithoutAFile()
    {
        // A bare GameRun is enough here. Before any save, the top score reads 0.
        using (new GameRun())
        {
            Assert.Equal(0, SaveLoadManager.LoadData());
            Assert.True(SaveLoadManager.SaveData(4321));
            Assert.Equal(4321, SaveLoadManager.LoadData());
        }
    }

    [Fact]
    public void DirectionsAndCoordsAgree()
    {
        for (int i = 0; i < DirectionHelper.SideDirections.Length; i++)
        {
            Direction side = DirectionHelper.SideDirections[i];
            Assert.Equal(Coords.SideCoords[i], Coords.DirectionToCoords(side));
            Direction found;
            // Adding a side direction to a point and then subtracting the point leaves its unit
            // offset, which must map back to the same direction.
            Assert.True(Coords.CoordsToDirection(new Coords(2, 3) + side - new Coords(2, 3), out found));
            Assert.Equal(side, found);
            Assert.Equal(new Coords(2, 3), new Coords(2, 3) + side + side.Flip());
        }
        Direction none;
        // (2,2) is not a side offset, so the lookup fails.
        Assert.False(Coords.CoordsToDirection(new Coords(2, 2), out none));
        // Worked example: from (1,2) to (4,6) the offsets are 3 and 4, and 9 + 16 = 25, with no
        // root taken.
        Assert.Equal(25f, new Coords(1, 2).SqrDistance(new Coords(4, 6)));
    }
}
