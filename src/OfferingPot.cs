/// <summary>
/// A ClearableNode type that adds nothing of its own.
/// </summary>
public class OfferingPot : ClearableNode
{
}
