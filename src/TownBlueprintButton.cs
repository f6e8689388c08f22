/*
 * Button in the tech tree for one TownType. Awake finds the shared info panel's portrait, title,
 * info view and requirement text by name and sets this button's portrait. A button with no town
 * type is disabled and made transparent. OnSelect fills the shared panel with the selected type's
 * data, including up to four crafting-set icons.
 */
using UnityEngine;
using UnityEngine.UI;

public class TownBlueprintButton : MonoBehaviour
{
    public TownType _townType;

    Image _buttonTechPortrait;

    GameObject InfoUI;

    Image _comboPortrait;
    Text _nameText;
    TownInfoView _townInfoView;
    Text SpecialConditionText;

    public Image[] _buildingSetGroup;
    public bool _isDefaultButton;

    void Awake()
    {
        // Only the first default button whose Awake runs registers as the right tab default; later
        // ones leave it as set.
        if (_isDefaultButton && TechTreeWindow.RightTabDefault == null)
        {
            TechTreeWindow.RightTabDefault = gameObject.GetComponent<Button>();
        }

        // GetComponentsInChildren lists this object's own Image first, so index 1 is the first
        // Image below it; at least two Images are required.
        _buttonTechPortrait = gameObject.GetComponentsInChildren<Image>()[1];

        if (_townType != null)
        {
            // GameObject.Find matches active objects by name only, so these panel objects must be
            // active when this Awake runs.
            _comboPortrait = GameObject.Find ("ComboPortrait").GetComponent<Image>();
            _nameText = GameObject.Find ("ComboTitleText").GetComponent<Text>();
            _townInfoView = GameObject.Find ("CraftingInfoFooter").GetComponentInChildren<TownInfoView>();
            
            _buttonTechPortrait.sprite = _townType.WoldSprite;
            SpecialConditionText = GameObject.Find ("SpecialCraftingConditionText").GetComponent<Text>();
        }
        else
        {
            GetComponent<Button>().interactable = false;
            GetComponent<Button> ().enabled = false;
            GetComponent<Image>().color = Color.clear;
            _buttonTechPortrait.enabled = false;
        }
    }

    public void OnSelect()
    {
        if (_townType != null)
        {
            PopulateInfoUI();
        }
    }

    private void PopulateInfoUI()
    {
        _comboPortrait.sprite = _townType.EventSprite;
        _nameText.text = _townType.GetName();
        _townInfoView.RefreshFromTownType(_townType);

        SpecialConditionText.text = _townType.GetRequirements();

        if (_townType.CraftingSet != null)
        {
            // Four fixed slots, so _buildingSetGroup needs at least four entries. With a
            // CraftingSet of length 2, slots 2 and 3 hide their parents and clear their sprites.
            // Entries equal to NodeType.None are hidden the same way. When CraftingSet is null,
            // the slots are not touched.
            for (int i = 0; i < 4; i++)
            {
                if (i < _townType.CraftingSet.Length && _townType.CraftingSet [i] != NodeType.None)
                {
                    _buildingSetGroup[i].gameObject.transform.parent.gameObject.SetActive(true);
                    _buildingSetGroup [i].enabled = true;
                    _buildingSetGroup [i].sprite = NodeFactory.GetIcon (_townType.CraftingSet [i]);
                }
                else
                {
                    _buildingSetGroup[i].gameObject.transform.parent.gameObject.SetActive(false);
                    _buildingSetGroup [i].enabled = false;
                    _buildingSetGroup [i].sprite = null;
                }
            }
        }
    }
}
