using UnityEngine;

/// <summary>
/// The HUD panel with the player's fame, the best fame reached and the new-quest pip.
/// </summary>
public class FamePanel : MonoBehaviour
{
    public SlidingPanel SlidingPanel { get; private set; }

    public LootCalloutTarget CalloutTarget { get; private set; }

    public int TopFame
    {
        get { throw new System.NotImplementedException(); }
        set { throw new System.NotImplementedException(); }
    }

    public bool QuestPipVisible
    {
        set { throw new System.NotImplementedException(); }
    }

    private void Awake()
    {
        SlidingPanel = GetComponent<SlidingPanel>();
        CalloutTarget = GetComponentInChildren<LootCalloutTarget>();
    }

    public void SetTopFamePanelVisibility()
    {
        throw new System.NotImplementedException();
    }
}
