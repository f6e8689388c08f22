/// <summary>
/// Moves a computer-controlled character one step a turn: toward Destination when
/// UseDestination is set, else at random.
/// </summary>
public class CharacterControllerAI : CharacterController
{
    public bool UseDestination { get; set; }

    public Coords Destination { get; set; }

    public override void RefreshPossibleMoves(bool mustMove = false, bool includeBorderPaths = true)
    {
        throw new System.NotImplementedException();
    }
}
