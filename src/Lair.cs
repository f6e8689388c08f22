/// <summary>
/// A monster den: while it stands uncleared a monster comes out of it each generation. The player
/// clears it by standing on it.
/// </summary>
public class Lair : ClearableNode
{
    public override void OnNewGenerationStarted()
    {
        if (!Cleared)
        {
            AddCharacter(CharacterFactory.CreateFodder(CharacterType.All, 20 * HostWorldArea.Difficulty), true, true);
        }
    }
}
