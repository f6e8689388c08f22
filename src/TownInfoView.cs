using UnityEngine;

/// <summary>
/// Shows what a town type gives: tributes, bonuses, spawn delay and traits.
/// </summary>
public class TownInfoView : MonoBehaviour
{
    public void RefreshFromTownType(TownType townType)
    {
        throw new System.NotImplementedException();
    }
}
