using UnityEngine;
using I2.Loc;

/// <summary>
/// The tutorial's opening: leads the player node by node along a set path (to the ruin, back to
/// the tutorial town, then out by the border path) and ends the tutorial once the player has left
/// the tutorial area.
/// </summary>
public class TutorialStartSequence : TutorialSequence
{
    // Each node one move from the one before; the last is the border path out of the tutorial area.
    public Node[] Path;
    // The term shown while the player is led to the path node of the same index.
    public string[] PathMessageKeys;

    private int _step = -1;
    private string _shownMessage;
    private TutorialQuestDiscovery _questDiscovery;
    private Quest _ruinQuest;

    public override void Initialize()
    {
        // Every discovery of the area calls this; only the first one starts the sequence.
        if (_step >= 0)
            return;

        base.Initialize();
        _step = 0;
        _questDiscovery = GetComponent<TutorialQuestDiscovery>();
        _ruinQuest = gameObject.GetComponentInChildren<Ruin>(true).Quest;

        if (_ruinQuest.Discovered)
            GameManager.Instance.AddAction(_questDiscovery);
        else
            _ruinQuest.DiscoveredChanged += OnRuinQuestDiscovered;

        _disallowedMessage = ScriptLocalization.Get(PathMessageKeys[_step]);
        Lead();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (_ruinQuest != null)
            _ruinQuest.DiscoveredChanged -= OnRuinQuestDiscovered;
        _step = -1;
    }

    void OnRuinQuestDiscovered(Quest quest)
    {
        quest.DiscoveredChanged -= OnRuinQuestDiscovered;
        GameManager.Instance.AddAction(_questDiscovery);
    }

    void Update()
    {
        if (_step >= 0)
            Lead();
    }

    // Points the player at the next node of the path, or ends the tutorial once it is walked.
    void Lead()
    {
        // The border path has taken the player out of the tutorial area: the last step is reached,
        // and the tutorial ends once the player is free to move again.
        if (_player.HostWorldArea != _worldArea)
        {
            if (GameManager.Instance.WaitingForPlayerMove())
            {
                _step = -1;
                GameManager.Instance.ForcedPlayerTarget = null;
                EndTutorial();
            }
            return;
        }

        int previousStep = _step;
        while (_step < Path.Length - 1 && _player.HostNode == Path[_step])
            _step++;

        GameManager.Instance.ForcedPlayerTarget = Path[_step];
        if (previousStep != _step)
            _disallowedMessage = ScriptLocalization.Get(PathMessageKeys[_step]);

        if (previousStep != _step || !_targetArrow.gameObject.activeSelf)
        {
            _targetArrow.gameObject.SetActive(true);
            _targetArrow.StartTracking(Path[_step].transform);
        }

        // Each new goal is told once, when the player may act on it.
        if (_shownMessage != _disallowedMessage && GameManager.Instance.WaitingForPlayerMove())
        {
            _shownMessage = _disallowedMessage;
            ShowDisallowedAction();
        }
    }
}
