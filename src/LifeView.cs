/// <summary>
/// Shows the remaining life of a LifespanTracker as text. Null clears it.
/// </summary>
public class LifeView : DataBinding<LifespanTracker>
{
    public override void SetTargetValue(LifespanTracker value)
    {
        throw new System.NotImplementedException();
    }
}
