/// <summary>
/// Shows the remaining life of a LifespanTracker as a bar. Null clears it.
/// </summary>
public class LifeSliderView : DataBinding<LifespanTracker>
{
    public override void SetTargetValue(LifespanTracker value)
    {
        throw new System.NotImplementedException();
    }
}
