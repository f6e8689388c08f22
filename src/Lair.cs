public class Lair : ClearableNode
{
}
