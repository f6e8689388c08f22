using UnityEngine;

/// <summary>
/// The tutorial version of a town.
/// </summary>
public class TutorialTown : Town
{
	public int mateCount = 1;
	
	public LootProducer TributeProducer { get { return _tributeProducer; } }

    protected override void Awake()
    {
        base.Awake();
        name = "Base";
    }

    public override void RefreshTownType()
    {
        //if mateCount is 0, we assume that this was initialized with a town already
        if (mateCount == 0) {
            base.RefreshTownType();
            return;
        }

        // Instantiates a copy so clearing Traits does not modify the shared "Town" asset.
        TownType townType = Object.Instantiate(GetTownType("Town"));
        townType.Traits = new Equipment[0];
        TownType = townType;

        // The mate limit comes from the inspector value instead of the town type.
        _mateCountLimit = mateCount;
        RefreshMates();
    }

    protected override void OnYearChanged(int currentYear)
    {
        // Only the callout is refreshed on a year change, so the tutorial town never gains mates
        // over time.
        RefreshMateCountCallout();
    }

    public override void RefreshMates(bool destroyCurrentMates = false)
    {
        //only run this if our mate count is 0
        if (Mates.Count == 0)
            base.RefreshMates(destroyCurrentMates);
    }
}
