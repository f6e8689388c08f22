using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what a town type gives: tributes, bonuses, spawn delay and traits.
/// </summary>
public class TownInfoView : MonoBehaviour
{
    private Text _tributeText;
    private Text _traitsText;

    void Awake()
    {
        _tributeText = transform.Find("Tribute").GetComponent<Text>();
        _traitsText = transform.Find("Traits").GetComponent<Text>();
    }

    public void RefreshFromTownType(TownType townType)
    {
        // A stat bonus tribute is paid with the type's own value, as Town gives it.
        List<string> tributes = new List<string>();
        if (townType.Tributes != null)
        {
            foreach (Loot tribute in townType.Tributes)
            {
                if (tribute is StatBonus)
                    tributes.Add("+" + townType.StatBonusValue + " " + tribute.GetName());
                else if (tribute != null)
                    tributes.Add(tribute.GetName());
            }
        }
        _tributeText.text = tributes.Count > 0 ? string.Format(ScriptLocalization.Get("Town Tribute"), string.Join(", ", tributes.ToArray()), townType.SpawnDelay) : string.Empty;

        List<string> traits = new List<string>();
        if (townType.Traits != null)
        {
            foreach (Equipment trait in townType.Traits)
                traits.Add(trait.GetName());
        }
        _traitsText.text = traits.Count > 0 ? string.Format(ScriptLocalization.Get("Town Traits"), string.Join(", ", traits.ToArray())) : string.Empty;
    }
}
