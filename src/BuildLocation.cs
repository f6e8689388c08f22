/// <summary>
/// A map node type that adds nothing of its own to Node.
/// </summary>
public class BuildLocation : Node
{
}
