using UnityEngine.UI;

namespace Assets._Project.Scripts
{
    /// <summary>
    /// Shows the icon of a loot on this object's Image. Null clears it.
    /// </summary>
    public class LootView : DataBinding<Loot>
    {
        public override void SetTargetValue(Loot value)
        {
            // Fetched here rather than in Awake: a slot may be set while it is still inactive.
            GetComponent<Image>().sprite = value != null ? value.CalloutIcon : null;
        }
    }
}
