using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD panel with the player's fame, the best fame reached and the new-quest pip.
/// </summary>
public class FamePanel : MonoBehaviour
{
    public SlidingPanel SlidingPanel { get; private set; }

    public LootCalloutTarget CalloutTarget { get; private set; }

    public int TopFame
    {
        get { return _topFame; }
        set
        {
            _topFame = value;
            _topFameText.text = _topFame.ToString();
        }
    }

    public bool QuestPipVisible
    {
        set { _questPip.SetActive(value); }
    }

    private int _topFame;
    private Text _topFameText;
    private GameObject _questPip;

    private void Awake()
    {
        SlidingPanel = GetComponent<SlidingPanel>();
        CalloutTarget = GetComponentInChildren<LootCalloutTarget>();
        _topFameText = transform.Find("TopFamePanel").gameObject.GetComponentInChildren<Text>(true);
        _questPip = transform.Find("QuestPip").gameObject;

        // The best fame so far is read when the game scene starts, so a new game or the tutorial
        // keeps it too.
        TopFame = SaveLoadManager.LoadData();
        SetTopFamePanelVisibility();
    }

    private void Start()
    {
        GameManager.Instance.Player.PropertyChanged += OnPlayerPropertyChanged;
    }

    void OnPlayerPropertyChanged(string propertyName, object value)
    {
        if (propertyName == "Fame" && (int)value > TopFame)
        {
            TopFame = (int)value;
        }
    }

    /// <summary>
    /// The top fame is shown once there is one to beat. The panel is looked up here because
    /// GameManager calls this from its own Awake, which may run before this one.
    /// </summary>
    public void SetTopFamePanelVisibility()
    {
        transform.Find("TopFamePanel").gameObject.SetActive(TopFame > 0);
    }
}
