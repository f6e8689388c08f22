namespace Assets._Project.Scripts
{
    /// <summary>
    /// Shows the icon of a loot. Null clears it.
    /// </summary>
    public class LootView : DataBinding<Loot>
    {
        public override void SetTargetValue(Loot value)
        {
            throw new System.NotImplementedException();
        }
    }
}
