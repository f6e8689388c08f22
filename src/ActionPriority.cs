// Queue indices for GameManager.AddAction; a higher one runs first.
public static class ActionPriority
{
    public const int First = 1;
}
