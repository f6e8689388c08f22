/*
 * Completes when the assigned world area raises its Discovered event, moving the subscription from
 * the previous area to the new one whenever the area changes.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Hero Generations/Quests/Discover")] 
public class DiscoveryQuest : WorldAreaQuest 
{
    public override WorldArea WorldArea
    {
        get { return base.WorldArea; }
        set
        {
            if (_worldArea != value)
            {
                if (_worldArea != null)
                {
                    _worldArea.Discovered -= OnWorldAreaDiscovered;
                }

                base.WorldArea = value;

                if (_worldArea != null)
                {
                    _worldArea.Discovered += OnWorldAreaDiscovered;
                }
            }
        }
    }

    void OnWorldAreaDiscovered(WorldArea worldArea)
    {
        // The argument is compared with the assigned area, so discovery events for any other area
        // are ignored.
        if (worldArea == _worldArea)
        {
            Complete = true;
        }
    }
}
