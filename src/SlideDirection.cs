/// <summary>
/// The four directions a slide can take, from Left to Down.
/// </summary>
public enum SlideDirection
{
    Left,
    Up,
    Right,
    Down
}
