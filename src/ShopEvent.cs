/*
 * Runs a shop screen where the player walks between up to three item slots and buys them. Awake
 * caches the slot views and the detail panel, Initialize works out world-space walk targets, and
 * StartSequence fills the slots from the host shop. Clicking a slot starts a coroutine: the first
 * click on a slot selects it and walks the player there, and a second click on the same slot tries
 * the purchase. The exit sign and item clicks share one coroutine handle, so starting either stops
 * the other.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class ShopEvent : EventSequence
{
    private Shop _hostShop;
    private Vector2 _playerWait;
    private ShopLootView[] _lootViews;
    /// <summary>
    /// -1 means no slot is selected, so the next click on any slot selects it rather than buying.
    /// </summary>
    private int _selectedIndex = -1;
    private Vector2[] _optionPosTargets;
    private Coroutine _playerOptionCoroutine;
    private Image _selectedItemIcon;
    private Text _selectedItemName;
    private Text _selectedItemDescription;
    private Text _titleText;
    private GameObject _selectorArrow;

    protected override void Awake()
    {
        base.Awake();
        _lootViews = GetComponentsInChildren<ShopLootView>();

        var binding = GetComponentInChildren<DataBinding>();
        binding.Source = _player;

        var bottomRow = transform.Find("HUD").Find("BottomRow");

        var right = bottomRow.Find("Right");
        _selectedItemIcon = right.Find("Selected Item Icon").GetComponent<Image>();
        // The name and description are taken by order, so the first Text under Right must be the
        // name and the second the description.
        var texts = right.GetComponentsInChildren<Text>();
        _selectedItemName = texts[0];
        _selectedItemDescription = texts[1];

        var left = bottomRow.Find("Left");
        DataBinding.SetSourceInChildren(left, _player);

        _titleText = GameObject.Find("ShopTitleText").GetComponent<Text>();
    }

    protected override void Initialize()
    {
        base.Initialize();

        var corners = new Vector3[4];
        var waitTransform = _letterbox.Find("PlayerWait") as RectTransform;
        waitTransform.GetWorldCorners(corners);
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 0 is the
        // bottom-left corner of the PlayerWait rect.
        _playerWait = corners[0];

        // Set option positions
        _optionPosTargets = new Vector2[3];
        for (int i = 0; i < _lootViews.Length; ++i)
        {
            var transform = _lootViews[i].transform as RectTransform;
            transform.GetWorldCorners(corners);
            // Each slot's target is offset from its bottom-left corner, so a corner at (4, 2)
            // gives a target of (3, 2.8).
            _optionPosTargets[i] = (Vector2)corners[0] + new Vector2(-1f, 0.8f);
        }
    }

    public override void StartSequence(IActionable source)
    {
        base.StartSequence(source);
        _hostShop = _source as Shop;
        _titleText.text = _hostShop.GetTypeName();

        for (int i = 0; i < _lootViews.Length; ++i)
        {
            // A slot is shown only when the shop has an item at that index, so a shop with two
            // items, or a null second item, hides the rest of the slots.
            if (i < _hostShop.Items.Count && _hostShop.Items[i] != null)
            {
                _lootViews[i].gameObject.SetActive(true);
                _lootViews[i].Loot = _hostShop.Items[i];
                _lootViews[i].Price = _hostShop.Prices[i];
            }
            else
            {
                _lootViews[i].Loot = null;
                _lootViews[i].Price = null;
                _lootViews[i].gameObject.SetActive(false);
            }

            _lootViews[i].Highlighted = false;

            // Trader shops label the action "Sell Item" and every other shop type labels it "Buy
            // Item".
            if (_hostShop.type == NodeType.TraderShop)
                _lootViews[i].ActionText = ScriptLocalization.Get("Sell Item");
            else
                _lootViews[i].ActionText = ScriptLocalization.Get("Buy Item");
        }

        // The detail panel starts empty until a slot is selected.
        _selectedItemIcon.enabled = false;
        _selectedItemName.text = string.Empty;
        _selectedItemDescription.text = string.Empty;

        _player.ReportPropertyValues();

    }

    public override void PlaySequence()
    {
        _player.transform.position = _playerStart;

        // When the first slot has an item, the opening walk is that slot's first click, so the
        // player lands on it already selected.
        if (_hostShop.Items.Count > 0 && _hostShop.Items[0] != null)
        {
            _player.transform.position = _playerStart;
            OnItemClicked(0);
        }
        else
        {
            RunPlayer(_playerStart, _playerWait, 16f);
        }
    }

    public void OnExitSignClicked()
    {
        if (_interactable)
        {
            SoundEffectsController.PlayRandomFootStepSound();
            // Clearing the selection means that clicking a slot after choosing exit selects it
            // again instead of buying it.
            _selectedIndex = -1;

            // Stopping the running walk keeps two coroutines from moving the player at once.
            if (_playerOptionCoroutine != null)
                StopCoroutine(_playerOptionCoroutine);

            _playerOptionCoroutine = StartCoroutine(DoPlayerExit());
        }
    }

    protected override void CleanUp()
    {
        base.CleanUp();
        _selectedIndex = -1;
    }

    private IEnumerator DoPlayerExit()
    {
        for (int i = 0; i < _lootViews.Length; ++i)
            _lootViews[i].Highlighted = false;

        yield return RunPlayer(_playerStart, 16f);
        EndSequence();
    }

    public void OnItemClicked(int index)
    {
        // Slots that are hidden or already bought have null Loot, so clicks on them are ignored,
        // and so is every click while a purchase has turned off interaction.
        if (_interactable && _lootViews[index].Loot != null)
        {
            SoundEffectsController.PlayRandomFootStepSound();

            if (_playerOptionCoroutine != null)
                StopCoroutine(_playerOptionCoroutine);

            _playerOptionCoroutine = StartCoroutine(DoPlayerOption(index));
        }
    }

    private IEnumerator DoPlayerOption(int index)
    {
        if (index != _selectedIndex)
        {
            // A previous selection is unhighlighted only when it is a valid slot index from 0 to
            // 2, which skips the -1 "none" value.
            if (_selectedIndex >= 0 && _selectedIndex <= 2)
                _lootViews[_selectedIndex].Highlighted = false;

            _selectedIndex = index;

            _lootViews[_selectedIndex].Highlighted = true;

            _selectedItemIcon.enabled = true;
            _selectedItemIcon.sprite = _lootViews[index].Loot.WorldIcon;
            _selectedItemName.text = _lootViews[index].Loot.GetName();
            _selectedItemDescription.text = _lootViews[index].Loot.GetDescription();

            yield return RunPlayer(_optionPosTargets[index], 8f);

            _player.FacingLeft = false;
        }
        else
        {
            // Player selected the same option again
            _player.Moving = false;
            // The player is snapped onto the slot target, in case the earlier walk was stopped
            // before it arrived.
            _player.transform.position = _optionPosTargets[index];

            bool canPayPrice = _player.HasLoot(_lootViews[index].Price);
            // A negative index from GetAvailableLootIndex is read as having no free place for the
            // item.
            bool canTakeLoot = _player.GetAvailableLootIndex(_lootViews[index].Loot) >= 0;

            if (canPayPrice && canTakeLoot)
            {
                // Interaction stays off until GiveToPlayer finishes, which blocks new clicks
                // during the handover.
                _interactable = false;

                _player.RemoveLoot(_lootViews[index].Price);
                _player.PlayVictory();

                // Hide this item
                _lootViews[index].Highlighted = false;
                _lootViews[index].Loot = null;
                _lootViews[index].Price = null;

                _selectedItemIcon.enabled = false;
                _selectedItemName.text = string.Empty;
                _selectedItemDescription.text = string.Empty;

                yield return GameManager.Instance.HudCalloutHost.GiveToPlayer(_hostShop.Items[index], null);
                // The shop's item is cleared only after the handover, so StartSequence hides this
                // slot from then on.
                _hostShop.Items[index] = null;

                _interactable = true;
            }
            else if (!canPayPrice)
            {
                var format = ScriptLocalization.Get("Not Enough Money Message");
                // The price is read as a StatBonus for its Value, and that value fills two of the
                // message's placeholders.
                var costValue = (_lootViews[index].Price as StatBonus).Value;
                GameManager.Instance.Toaster.Show(ScriptLocalization.Get("Not Enough Money"),
                    string.Format(format, _player.Money, costValue, LootFactory.GetIcon(StatBonusType.Money), costValue.ToString()),
                    null, string.Empty, false);
            }
            else
            {
                GameManager.Instance.Toaster.Show(ScriptLocalization.Get("Hands Full"), ScriptLocalization.Get("Hands Full Message"), null, string.Empty, false);
            }
        }
    }

    public override void DoSelectedAction()
    {
        // The action key clicks the selected slot again, which sends it to the purchase branch of
        // DoPlayerOption.
        if (_selectedIndex != -1)
            OnItemClicked(_selectedIndex);
    }
}
