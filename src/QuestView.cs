/*
 * Displays one quest as a clickable icon, title and reward, and keeps that display matched to the
 * quest's discovered, new-info and complete state. Awake finds the child objects by name and hides
 * the overlays. Assigning Quest fills in the text and subscribes to the quest's CompleteChanged
 * event, and Refresh switches between the discovered and undiscovered looks. A click clears the
 * quest's new-info flag and raises Clicked for the owning window.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

public class QuestView : MonoBehaviour
{
    public event Action<QuestView> Clicked;

    private Image _icon;
    private Image _questionMark;
    private Text _title;
    private Text _undiscoveredTitle;
    private GameObject _rewardPanel;
    private Text _reward;
    private Quest _quest;
    private GameObject _circleHighlight;
    private GameObject _checkmark;
    private GameObject _pip;
    private bool _selected;

    public Quest Quest {
        get {
            return _quest;
        }
        set {
            // Unsubscribing from the previous quest first stops a reassigned view from reacting to
            // completion changes of a quest it no longer shows.
            if (_quest != null) {
                _quest.CompleteChanged -= OnQuestCompleteChanged;
            }
            _quest = value;
            if (_quest != null) {
                _icon.sprite = _quest.Icon;
                _title.text = _quest.GetName();
                _reward.text = _quest.FameReward.ToString();
                _reward.color = new Color(99.0f/255.0f, 60.0f/255.0f, 52.0f/255.0f, 1.0f);
                _quest.CompleteChanged += OnQuestCompleteChanged;
                Refresh();
            }
        }
    }

    public bool Selected {
        get {
            return _selected;
        }
        set {
            _selected = value;
            _circleHighlight.SetActive(_selected);
        }
    }

    private void Awake()
    {
        _icon = transform.Find("Icon").GetComponent<Image>();
        // GetComponentsInChildren puts the icon's own Image at index 0, so index 1 is the first
        // child Image, which is used as the question mark.
        _questionMark = _icon.GetComponentsInChildren<Image>()[1];
        _questionMark.enabled = false;
        _title = transform.Find("Title").GetComponent<Text>();
        _undiscoveredTitle = _title.transform.GetChild(0).GetComponent<Text>();
        _rewardPanel = transform.Find("RewardPanel").gameObject;
        _reward = _rewardPanel.GetComponentInChildren<Text>();
        _circleHighlight = transform.Find("CircleHighlight").gameObject;
        _circleHighlight.SetActive(false);
        _checkmark = transform.Find("Checkmark").gameObject;
        _checkmark.SetActive(false);
        _pip = transform.Find("Pip").gameObject;
        _pip.SetActive(false);

    }

    private void OnEnable()
    {
        Refresh();
    }

    public void OnClicked()
    {
        // NewInfo is cleared before Refresh so that this click hides the pip.
        Quest.NewInfo = false;
        Refresh();
        SoundEffectsController.Play(SoundType.Book);
        if (Clicked != null) {
            Clicked(this);
        }
    }

    private void OnQuestCompleteChanged(Quest quest)
    {
        _checkmark.SetActive(quest.Complete);
        // A complete quest shows the localized word in place of the fame reward, in its own color;
        // otherwise the reward and the color set by the Quest setter come back.
        if (quest.Complete)
        {
            _reward.text = ScriptLocalization.Get("Complete");
            _reward.color = new Color(26.0f/255.0f, 161.0f/255.0f, 203.0f/255.0f, 1.0f);
        }
        else
        {
            _reward.text = _quest.FameReward.ToString();
            _reward.color = new Color(99.0f/255.0f, 60.0f/255.0f, 52.0f/255.0f, 1.0f);
        }
    }

    private void Refresh()
    {
        // Does nothing until a quest is assigned, so the OnEnable call right after Instantiate has
        // no effect; the Quest setter calls Refresh itself.
        if (Quest != null)
        {
            _icon.enabled = Quest.Discovered;
            _questionMark.enabled = !Quest.Discovered;
            _title.enabled = Quest.Discovered;
            _undiscoveredTitle.enabled = !Quest.Discovered;
            _rewardPanel.SetActive(Quest.Discovered);
            _pip.SetActive(Quest.NewInfo);
            OnQuestCompleteChanged(Quest);
        }
    }
}
