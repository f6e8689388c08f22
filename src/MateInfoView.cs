/*
 * Shows details of a selected mate character in a panel. Assigning TargetMate points every child
 * DataBinding at the mate and fills the title, the difficulty colour, the mating bonus badge and
 * the character preview. Awake must find the named child objects before any assignment.
 */
using UnityEngine;
using UnityEngine.UI;

public class MateInfoView : MonoBehaviour
{
    private Character _targetMate;
    private CharacterPreview _characterPreview;
    private Text _matingBonusAmountText;
    private GameObject _matingBonusBack;
    private Text _titleText;
    private DataBinding[] _dataBindings;

    public Character TargetMate
    {
        get { return _targetMate; }
        set
        {
            // Reassigning the same character does nothing. Null still clears the bindings but
            // leaves the text and preview as they were.
            if (_targetMate != value)
            {
                _targetMate = value;

                for (int i = 0; i < _dataBindings.Length; i++)
                {
                    _dataBindings[i].Source = _targetMate;
                }

                if (_targetMate != null)
                {
                    // coloring the mate's difficulty label based on how hard the mate is
                    var difficultyColor = "yellow";
                    // Uses Unity rich text: difficulty 3 or higher is shown in cyan, and anything
                    // lower in yellow.
                    if (_targetMate.MateDifficulty >=3) difficultyColor = "cyan";
                    _titleText.text = _targetMate.name + " | <color="+difficultyColor+">"+_targetMate.MateDifficultyLevelName()+"</color>";
                    _matingBonusAmountText.text = string.Empty + _targetMate.MatingBonusAmount().ToString();
                    // The bonus badge is hidden when the amount is zero or negative, so only
                    // positive bonuses show.
                    if (_targetMate.MatingBonusAmount() <= 0)
                    {
                        _matingBonusBack.SetActive(false);
                    }
                    else
                    {
                        _matingBonusBack.SetActive(true);
                    }

                    _targetMate.ReportPropertyValues();

                    _characterPreview.TargetCharacter = _targetMate;
                }
            }
        }
    }

	void Awake()
    {
        _dataBindings = GetComponentsInChildren<DataBinding>();
        _titleText = transform.Find("Title").GetComponent<Text>();
        _matingBonusBack = transform.Find("BonusBack").gameObject;
        // Depends on the exact child path BonusBack/BonusIcon/MatingBonusAmountText; renaming any
        // of these objects breaks this lookup.
        _matingBonusAmountText = transform.Find("BonusBack").Find("BonusIcon").Find("MatingBonusAmountText").GetComponent<Text>();
        _characterPreview = GetComponentInChildren<CharacterPreview>();
    }
}
