/*
 * Runs the quest book: one page for world-wide quests plus one page per world area, arrows to flip
 * between pages, and a footer that describes the selected quest. Clear rebuilds the pages from the
 * game's world. AddQuest sends each quest to its area's page, creating the page if needed, and
 * subscribes to the view's Clicked event. CurrentPageIndex and CurrentPage set each other, and
 * setting either one shows the chosen page, hides the old one and drops the selection.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class QuestsWindow : MonoBehaviour
{
    public GameObject QuestPagePrefab;

    private Text _titleText;
    private GameObject _leftPageArrow;
    private GameObject _rightPageArrow;
    private Transform _questPageParent;
    private QuestPage _worldPage;
    private Dictionary<WorldArea, QuestPage> _pageDictionary;
    private List<QuestPage> _pages;
    private int _currentPageIndex = -1;
    private QuestPage _currentPage;
    private QuestView _selectedQuestView;
    private Text _questDescriptionText;
    private string _selectQuestPrompt;

    public SlidingPanel SlidingPanel {
        get;
        private set;
    }

    public int CurrentPageIndex {
        get {
            return _currentPageIndex;
        }
        set {
            // An index out of range falls back to page 0, so a left click on page 0 (giving -1)
            // lands back on page 0. While there are no pages, as during Awake, nothing happens.
            if (_currentPageIndex != value && _pages.Count > 0) {
                if (value < 0 || value >= _pages.Count) {
                    value = 0;
                }
                _currentPageIndex = value;
                // Assigning CurrentPage here does not loop back, because _currentPageIndex already
                // matches the index it looks up.
                CurrentPage = _pages[_currentPageIndex];
                SelectedQuestView = null;
                _leftPageArrow.SetActive(_currentPageIndex > 0);
                _rightPageArrow.SetActive(_currentPageIndex < _pages.Count - 1);
            }
        }
    }

    public QuestPage CurrentPage {
        get {
            return _currentPage;
        }
        set {
            if (_currentPage != value) {
                if (_currentPage != null) {
                    _currentPage.gameObject.SetActive(false);
                }
                _currentPage = value;
                // Going through CurrentPageIndex keeps the index, selection and arrows matched to
                // the page; a page not in _pages gives IndexOf -1, which becomes page 0.
                CurrentPageIndex = _pages.IndexOf(_currentPage);
                if (_currentPage != null) {
                    _currentPage.gameObject.SetActive(true);
                    _titleText.text = _currentPage.name;
                }
            }
        }
    }

    public QuestView SelectedQuestView {
        get {
            return _selectedQuestView;
        }
        set {
            // The old view is deselected and the prompt restored first, so setting null just
            // returns the footer to its starting text.
            if (_selectedQuestView != null)
            {
                SelectedQuestView.Selected = false;
                _questDescriptionText.text = _selectQuestPrompt;
            }
            _selectedQuestView = value;
            if (_selectedQuestView != null)
            {
                _selectedQuestView.Selected = true;
                if (_selectedQuestView.Quest.Discovered)
                {
                    _questDescriptionText.text = _selectedQuestView.Quest.GetDescription();
                }
                else
                {
                    _questDescriptionText.text = ScriptLocalization.Get("Explore the world to discover this quest.");
                }
            }
        }
    }



    private void Awake()
    {
        _pageDictionary = new Dictionary<WorldArea, QuestPage>();
        _pages = new List<QuestPage>();
        SlidingPanel = GetComponent<SlidingPanel>();
        _questPageParent = transform.Find("Content").Find("QuestPages");
        _questDescriptionText = transform.Find("QuestInfoFooter").GetComponentInChildren<Text>();
        SelectedQuestView = null;
        // The footer's starting text is saved as the prompt shown whenever nothing is selected;
        // the null assignment above had no earlier view, so it left this text unchanged.
        _selectQuestPrompt = _questDescriptionText.text;



        Transform topRow = transform.Find("Content").Find("TopRow");
        _titleText = topRow.Find("TitlePanel").GetChild(0).GetComponent<Text>();

        Transform middleRow = transform.Find("MiddleRow");
        _leftPageArrow = middleRow.GetChild(0).gameObject;
        _rightPageArrow = middleRow.GetChild(1).gameObject;

        CurrentPageIndex = 0;
    }

    private void OnEnable() {
        WorldArea playerWorldArea = GameManager.Instance.PlayerHostWorldArea;
        // Opens on the page for the player's current area when that page exists; otherwise the
        // page shown last stays.
        if (playerWorldArea != null && _pageDictionary.ContainsKey(playerWorldArea)) {
            CurrentPage = _pageDictionary[playerWorldArea];
        }
    }

    private void OnDisable()
    {
        // Clearing the selection makes the highlight and description start fresh the next time the
        // window opens.
        SelectedQuestView = null;
    }

    public void AddQuest(Quest quest, WorldArea worldArea)
    {
        QuestPage questPage = null;
        // A null area means a world-wide quest; a missing world page or area page is created the
        // first time it is needed.
        if (worldArea == null)
        {
            questPage = _worldPage;
        }
        else if (_pageDictionary.ContainsKey(worldArea))
        {
            questPage = _pageDictionary[worldArea];
        }
        if (questPage == null)
        {
            questPage = AddPage(worldArea);
        }

        if (questPage != null)
        {
            QuestView questView = questPage.AddQuest(quest);
            // QuestPage.AddQuest returns null when all the page's rows are full, and then there is
            // no view to subscribe to.
            if (questView != null)
            {
                questView.Clicked += OnQuestViewClicked;
            }
        }
        else {
            Debug.LogError("AddQuest failed. QuestPage is null.");
        }
    }

    public void OnQuestViewClicked(QuestView questView)
    {
        // Clicking the selected view again deselects it; clicking another view moves the selection
        // to it.
        if (questView != SelectedQuestView)
        {
            SelectedQuestView = questView;
        }
        else {
            SelectedQuestView = null;
        }
    }

    private QuestPage AddPage(WorldArea worldArea)
    {
        QuestPage questPage = Instantiate(QuestPagePrefab).GetComponent<QuestPage>();
        questPage.transform.SetParent(_questPageParent, false);
        if (worldArea != null)
        {
            questPage.name = ScriptLocalization.Get(worldArea.name) + ScriptLocalization.Get("_Quests");
        }
        else {
            _worldPage = questPage;
            questPage.name = ScriptLocalization.Get("World") + ScriptLocalization.Get("_Quests");
        }
        if (worldArea != null)
        {
            _pageDictionary.Add(worldArea, questPage);
        }
        _pages.Add(questPage);
        // New pages start hidden; they become visible only through CurrentPage.
        questPage.gameObject.SetActive(false);
        return questPage;
    }

    public void OnLeftArrowClicked()
    {
        CurrentPageIndex--;
        SoundEffectsController.Play(SoundType.Book);
    }

    public void OnRightArrowClicked()
    {
        CurrentPageIndex++;
        SoundEffectsController.Play(SoundType.Book);
    }

    public void Clear()
    {
        for (int i = 0; i < _pages.Count; i++)
        {
            Destroy(_pages[i].gameObject);
        }
        _pages.Clear();
        _pageDictionary.Clear();
        // The fields are reset directly, not through the setters, so the destroyed page is not
        // touched again; -1 makes the final CurrentPageIndex = 0 differ from the current value so
        // that it takes effect.
        _currentPage = null;
        _currentPageIndex = -1;
        // The world page is added first, so it sits at index 0 ahead of the area pages.
        AddPage(null);
        if (GameManager.Instance.World)
        {
            WorldArea[] worldAreas = GameManager.Instance.World.WorldAreas;
            for (int i = 0, cnt = worldAreas.Length; i < cnt; i++)
            {
                AddPage(worldAreas[i]);
            }
        }
        CurrentPageIndex = 0;
    }
}
