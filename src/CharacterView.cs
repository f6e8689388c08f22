/*
 * Shows the selected character's bound data, preview and trait slots, and hides itself while
 * nothing is selected. Setting SelectedCharacter moves the PropertyChanged and Died subscriptions
 * to the new character, points every DataBinding at it and calls ReportPropertyValues on it. Awake
 * must run before the setter, which uses the bindings and preview Awake collects.
 */
using Assets._Project.Scripts;
using UnityEngine;

public class CharacterView : MonoBehaviour
{
    private Character _selectedCharacter;
    private DataBinding[] _dataBindings;
    private CharacterPreview _characterPreview;
    private GameObject _traitsLabel;
    private GameObject[] _traitSlots;

    void Awake()
    {
        _dataBindings = GetComponentsInChildren<DataBinding>();
        _characterPreview = GetComponentInChildren<CharacterPreview>();

        _traitSlots = new GameObject[2];
        _traitSlots[0] = transform.Find("HeroStat_Trait1").gameObject;
        _traitSlots[1] = transform.Find("HeroStat_Trait2").gameObject;

        _traitsLabel = transform.Find("Traits Label").gameObject;
    }

    void Start()
    {
        // Start runs after Awake; if no character was set by then, the panel starts hidden.
        if (SelectedCharacter == null)
            gameObject.SetActive(false);
    }

    public Character SelectedCharacter
    {
        get { return _selectedCharacter; }
        set
        {
            if (_selectedCharacter != value)
            {
                if (_selectedCharacter != null)
                {
                    _selectedCharacter.PropertyChanged -= OnSelectedPropertyChanged;
                    _selectedCharacter.Died -= OnSelectedCharacterDied;
                }

                _selectedCharacter = value;

                for (int i = 0; i < _dataBindings.Length; i++)
                    _dataBindings[i].Source = _selectedCharacter;

                if (_selectedCharacter != null)
                {
                    _selectedCharacter.PropertyChanged += OnSelectedPropertyChanged;
                    _selectedCharacter.ReportPropertyValues();
                    _selectedCharacter.Died += OnSelectedCharacterDied;
                }

                _characterPreview.TargetCharacter = _selectedCharacter;
                // The panel's visibility follows the selection: null hides it, any character shows
                // it.
                gameObject.SetActive(_selectedCharacter != null);
            }
        }
    }

    void OnSelectedPropertyChanged(string propertyName, object value)
    {
        if (propertyName == "Trait1" || propertyName == "Trait2")
        {
            _traitSlots[0].SetActive(_selectedCharacter.Trait1 != null);
            _traitSlots[1].SetActive(_selectedCharacter.Trait2 != null);

            // The label shows when at least one slot is active: Trait1 set and Trait2 null shows
            // slot 0 and the label, hiding slot 1.
            _traitsLabel.SetActive(_traitSlots[0].activeSelf || _traitSlots[1].activeSelf);
        }
    }

    void OnSelectedCharacterDied(Character character)
    {
        // Only the preview is cleared; selection, bindings and subscriptions stay until
        // SelectedCharacter changes.
        _characterPreview.TargetCharacter = null;
    }

    public void OnItemClicked(int index)
    {
        // Only a Player's items respond to clicks, and the index goes to DropItem unchanged.
        if (SelectedCharacter != null && SelectedCharacter is Player)
            SelectedCharacter.DropItem(index);
    }
}
