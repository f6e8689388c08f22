/*
 * Shows one shop slot: the item icon, the price icon with an amount, and a highlight with a
 * selector arrow. Setting Loot or Price to null hides that icon and clears its text. For a
 * StatBonus, the text shows its Value, and any other loot gets empty text.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class ShopLootView : MonoBehaviour
{
    private Image _lootIcon;
    private Text _lootText;
    private Image _priceIcon;
    private Text _priceText;
    private Image _highlight;
    private GameObject _selectorArrow;

    private Loot _loot;
    public Loot Loot
    {
        get { return _loot; }
        set
        {
            _loot = value;

            if (_loot != null)
            {
                var bonus = _loot as StatBonus;

                if (bonus != null)
                {
                    // A StatBonus shows its amount next to the icon, and other loot shows only the
                    // icon.
                    _lootText.text = bonus.Value.ToString();
                }
                else
                {
                    _lootText.text = string.Empty;
                }

                _lootIcon.enabled = true;
                _lootIcon.sprite = _loot.WorldIcon;
            }
            else
            {
                _lootIcon.enabled = false;
                _lootText.text = string.Empty;
            }
        }
    }

    private Loot _price;
    public Loot Price
    {
        get { return _price; }
        set
        {
            _price = value;

            if (_price != null)
            {
                var bonus = _price as StatBonus;

                if (bonus != null)
                {
                    _priceText.text = bonus.Value.ToString();
                }
                else
                {
                    _priceText.text = string.Empty;
                }

                _priceIcon.enabled = true;
                // The price uses CalloutIcon, while the item uses WorldIcon.
                _priceIcon.sprite = _price.CalloutIcon;
            }
            else
            {
                _priceIcon.enabled = false;
                _priceText.text = string.Empty;
            }
        }
    }

    public bool Highlighted
    {
        // The state is read from the highlight object alone, but the setter keeps the arrow in
        // step with it.
        get { return _highlight.gameObject.activeSelf; }

        set
        {
            _highlight.gameObject.SetActive(value);
            _selectorArrow.SetActive(value);
        }
    }

    public string ActionText
    {
        // Passing true finds the Text even while the arrow is hidden, so the label can be set on
        // an unhighlighted slot.
        get { return _selectorArrow.GetComponentInChildren<Text>(true).text; }
        set { _selectorArrow.GetComponentInChildren<Text>(true).text = value; }
    }

    private void Awake()
    {
        _lootIcon = transform.Find("Icon").GetComponent<Image>();
        _lootText = _lootIcon.GetComponentInChildren<Text>();

        _priceIcon = transform.Find("PriceIcon").GetComponent<Image>();
        _priceText = _priceIcon.GetComponentInChildren<Text>();

        _highlight = transform.Find("Highlight").GetComponent<Image>();
        _selectorArrow = transform.Find("SelectorArrow").gameObject;
        // This must come after both lookups above, because the setter uses them. It makes every
        // slot start unhighlighted.
        Highlighted = false;
    }
}
