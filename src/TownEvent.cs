/*
 * Runs a town visit as a scene. Awake caches the mate views, their requirement widgets and the
 * bonus cards, and subscribes to the card events once; StartSequence then fills the views from the
 * town's mates on each visit. Mate clicks move the hero and then call ChooseMate, which pays the
 * requirement and starts DoMate. DoMate makes the heir, advances the generation and deals the
 * cards. The card events count flips and moving callouts, and the last callout to land starts
 * DoLeave, which ends the sequence.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// A visit to a town. Its mates are shown with what each asks for; clicking a mate walks the hero
/// to it and clicking it again chooses it. A mate whose requirement the player meets (any mate, in
/// a town with a monument) makes their child the new player hero, and the generation passes. The
/// heir then flips the bonus cards.
/// </summary>
public class TownEvent : EventSequence
{
    private Town _town;
    private Text _titleText;
    /// <summary>
    /// View i always shows _town.Mates[i], and the requirement arrays are indexed the same way.
    /// </summary>
    private MateInfoView[] _mateViews;
    private Image[] _requirementIcons;
    private Text[] _requirementTexts;
    private GameObject[] _requirementMetMarks;
    private Vector2[] _mateTargets;
    private GameObject _cardsRow;
    private FlipCard[] _cards;
    private Vector2 _playerWait;
    private int _selectedIndex = -1;
    /// <summary>
    /// The flips the heir may still start and the card callouts still in flight. Together they
    /// decide when the visit ends.
    /// </summary>
    private int _flipsLeft;
    private int _cardsMoving;

    protected override void Awake()
    {
        base.Awake();

        _titleText = transform.Find("TownTitleText").GetComponent<Text>();

        _mateViews = GetComponentsInChildren<MateInfoView>(true);
        _requirementIcons = new Image[_mateViews.Length];
        _requirementTexts = new Text[_mateViews.Length];
        _requirementMetMarks = new GameObject[_mateViews.Length];
        for (int i = 0; i < _mateViews.Length; i++)
        {
            // Every mate view must have a Requirement child with Amount and Met children, or Awake
            // throws.
            Transform requirement = _mateViews[i].transform.Find("Requirement");
            _requirementIcons[i] = requirement.GetComponent<Image>();
            _requirementTexts[i] = requirement.Find("Amount").GetComponent<Text>();
            _requirementMetMarks[i] = requirement.Find("Met").gameObject;
        }

        _cardsRow = transform.Find("Cards").gameObject;
        // Passing true includes the inactive cards. The row stays hidden until DoMate.
        _cards = _cardsRow.transform.GetComponentsInChildren<FlipCard>(true);
        for (int i = 0; i < _cards.Length; i++)
        {
            // Subscribed once here rather than per visit, so the handlers are never added twice.
            _cards[i].FlipStarted += OnCardFlipStarted;
            _cards[i].FlipComplete += OnCardFlipComplete;
            _cards[i].CalloutMoveComplete += OnCardCalloutMoveComplete;
        }
    }

    protected override void Initialize()
    {
        base.Initialize();
        _playerWait = _letterbox.Find("PlayerWait").position;

        // The hero stands just left of the mate it walks to.
        var corners = new Vector3[4];
        _mateTargets = new Vector2[_mateViews.Length];
        for (int i = 0; i < _mateViews.Length; i++)
        {
            (_mateViews[i].transform as RectTransform).GetWorldCorners(corners);
            // Corner 0 is the view's bottom-left in world space. The hero goes 1 unit left of it
            // and 0.8 up.
            _mateTargets[i] = (Vector2)corners[0] + new Vector2(-1f, 0.8f);
        }
    }

    public override void StartSequence(IActionable source)
    {
        base.StartSequence(source);
        _town = _source as Town;
        _titleText.text = _town.GetName();
        // Clears any choice left from the last visit.
        _selectedIndex = -1;
        _cardsRow.SetActive(false);

        for (int i = 0; i < _mateViews.Length; i++)
        {
            // Views beyond the town's mate count are hidden.
            Hero mate = i < _town.Mates.Count ? _town.Mates[i] : null;
            _mateViews[i].gameObject.SetActive(mate != null);

            if (mate != null)
            {
                _mateViews[i].TargetMate = mate;

                Loot requirement = mate.GetMateRequirement(_player);
                StatBonus bonus = requirement as StatBonus;
                _requirementIcons[i].sprite = requirement != null ? requirement.CalloutIcon : null;
                // Only a StatBonus shows an amount; other requirements show just their icon.
                _requirementTexts[i].text = bonus != null ? bonus.Value.ToString() : string.Empty;
                // In a town with a monument, every mate is marked as met.
                _requirementMetMarks[i].SetActive(_player.HasLoot(requirement) || _town.HasMonument);
            }
        }

        _player.ReportPropertyValues();
    }

    public override void PlaySequence()
    {
        // The first mate is selected at once, so Enter chooses it.
        if (_mateViews.Length > 0 && _mateViews[0].gameObject.activeSelf)
        {
            // Walks the hero to the first mate and selects it.
            OnMateClicked(0);
        }
        else
        {
            RunPlayer(_playerStart, _playerWait, 16f);
        }
    }

    public void OnMateClicked(int index)
    {
        if (_interactable && _mateViews[index].gameObject.activeSelf)
        {
            // The first click on a mate selects it and walks there, and a second click on the same
            // mate chooses it. Example: clicking 1, then 2, then 2 again chooses mate 2.
            if (index != _selectedIndex)
            {
                _selectedIndex = index;
                SoundEffectsController.PlayRandomFootStepSound();
                RunPlayer(_mateTargets[index], 8f);
            }
            else
            {
                ChooseMate(_town.Mates[index]);
            }
        }
    }

    public void OnLeaveClicked()
    {
        if (_interactable)
        {
            _interactable = false;
            StartCoroutine(DoLeave());
        }
    }

    public override void DoSelectedAction()
    {
        // While the cards are showing, Enter flips the first card that can still be flipped.
        if (_cardsRow.activeSelf)
        {
            for (int i = 0; i < _cards.Length; i++)
            {
                if (_cards[i].Interactable && !_cards[i].IsFlipped)
                {
                    _cards[i].OnClicked();
                    break;
                }
            }
        }
        else if (_selectedIndex != -1)
        {
            // Repeats a click on the selected mate, which chooses it.
            OnMateClicked(_selectedIndex);
        }
    }

    protected override void CleanUp()
    {
        base.CleanUp();
        _selectedIndex = -1;
        _cardsRow.SetActive(false);
    }

    private void ChooseMate(Hero mate)
    {
        Loot requirement = mate.GetMateRequirement(_player);

        bool hasRequirement = _player.HasLoot(requirement);
        // A met requirement is paid. In a monument town an unmet one is waived and nothing is
        // taken.
        if (hasRequirement || _town.HasMonument)
        {
            if (hasRequirement)
            {
                _player.RemoveLoot(requirement);
            }
            // Blocks further clicks while the mating plays out.
            _interactable = false;
            StartCoroutine(DoMate(mate));
        }
        else
        {
            // Otherwise a toast shows the unmet requirement, with its amount for a StatBonus, and
            // the visit goes on.
            StatBonus bonus = requirement as StatBonus;
            GameManager.Instance.Toaster.Show(ScriptLocalization.Get("Mate Requirement Not Met"),
                string.Format(ScriptLocalization.Get("Mate Requirement Not Met Message"), mate.Name),
                requirement != null ? requirement.CalloutIcon : null, bonus != null ? bonus.Value.ToString() : string.Empty, false);
        }
    }

    private IEnumerator DoMate(Hero mate)
    {
        _player.Moving = false;
        _player.PlayVictory();
        SoundEffectsController.Play(SoundType.Milestone, 1f, 1f);
        GameManager.Instance.Toaster.Show(ScriptLocalization.Get("Mated"),
            string.Format(ScriptLocalization.Get("Mated Message"), _player.Name, mate.Name), MessageBox.GetIcon(IconType.Heart), string.Empty, false);

        // The mate's and the town's bonuses add up. A total of 0 or less gives no fame.
        int fameBonus = mate.MatingBonusAmount() + _town.MatingFameBonus;
        if (fameBonus > 0)
        {
            yield return GameManager.Instance.HudCalloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Fame, fameBonus), null);
        }

        // Order matters here: MakeHeir reads CurrentYear before AdvanceGeneration runs.
        MakeHeir(mate);
        GameManager.Instance.AdvanceGeneration();

        for (int i = 0; i < _mateViews.Length; i++)
        {
            // The mate views are hidden so only the cards remain.
            _mateViews[i].gameObject.SetActive(false);
        }

        // The heir flips one card, and one more for each bonus flip the town gives.
        int rarity = Mathf.Max(1, mate.MateDifficulty);
        // Capped at the number of cards. For example, 2 bonus flips allow 3 flips with 5 cards,
        // but only 2 with 2 cards.
        _flipsLeft = Mathf.Min(1 + _town.BonusCardFlips, _cards.Length);
        // Reset on each deal, since the card handlers count from here.
        _cardsMoving = 0;
        _cardsRow.SetActive(true);
        for (int i = 0; i < _cards.Length; i++)
        {
            // Every card is dealt, though only _flipsLeft of them can be turned. A null loot
            // becomes money at 500 per rarity, so a mate difficulty of 3 gives 1500.
            Loot loot = LootFactory.RandomLoot(rarity);
            _cards[i].Loot = loot != null ? loot : LootFactory.Create(StatBonusType.Money, 500 * rarity);
            _cards[i].Reset();
        }

        GameManager.Instance.Toaster.Show(ScriptLocalization.Get("Bonus Cards"),
            string.Format(ScriptLocalization.Get("Bonus Cards Message"), _flipsLeft), MessageBox.GetIcon(IconType.FlipCard), _flipsLeft.ToString(), false);
    }

    /// <summary>
    /// The player hero becomes the child of itself and the mate, born now, so it is 16 when the
    /// generation passes. The family's fame and money, and the items held, pass to the heir; each
    /// trait the mate has replaces the parent's in that slot.
    /// </summary>
    private void MakeHeir(Hero mate)
    {
        // Fame and money are read before Reset and written back after it, so the heir keeps them
        // whatever Reset does.
        int fame = _player.Fame;
        int money = _player.Money;

        Gender gender = Random.value < 0.5f ? Gender.Male : Gender.Female;
        // A new gender gets a fresh random human look. The same gender keeps the parent's look
        // going into BlendGenes.
        if (gender != _player.Gender)
        {
            CharacterFactory.RandomizeCharacter(_player, gender, CharacterType.All);
        }

        _player.Reset();
        _player.Life.BirthYear = GameManager.Instance.CurrentYear;
        _player.BlendGenes(mate, _player);

        _player.Fame = fame;
        _player.Money = money;
        if (mate.Trait1 != null)
        {
            _player.Trait1 = mate.Trait1;
        }
        if (mate.Trait2 != null)
        {
            _player.Trait2 = mate.Trait2;
        }

        _player.ReportPropertyValues();
        GameManager.Instance.Toaster.Show(ScriptLocalization.Get("Heir"), string.Format(ScriptLocalization.Get("Heir Message"), _player.Name),
            MessageBox.GetIcon(_player.Gender == Gender.Male ? IconType.Male : IconType.Female), string.Empty, false);
    }

    private void OnCardFlipStarted(FlipCard card)
    {
        // Counted when a flip starts rather than when it ends, so the lock below takes effect
        // before a second click can land.
        _flipsLeft--;
        _cardsMoving++;

        // The last allowed flip locks every card.
        if (_flipsLeft <= 0)
        {
            for (int i = 0; i < _cards.Length; i++)
            {
                _cards[i].Interactable = false;
            }
        }
    }

    private void OnCardFlipComplete(FlipCard card)
    {
        // The revealed loot flies to the hero, and handing it over waits until the flight ends.
        card.MoveCalloutTo(_player.transform);
    }

    private void OnCardCalloutMoveComplete(FlipCard card)
    {
        Equipment equipment = card.Loot as Equipment;
        if (equipment != null)
        {
            // Equipment goes through a choice of which trait it replaces. Other loot is received
            // at once.
            _player.ChooseTraitToReplace(equipment);
        }
        else
        {
            _player.ReceiveLoot(card.Loot);
        }

        _cardsMoving--;
        // The visit leaves once the last flip's callout lands. Example with 2 flips: the two
        // starts leave 0 flips and 2 moving, the first landing makes 1 moving, the second makes 0,
        // and DoLeave starts.
        if (_flipsLeft <= 0 && _cardsMoving <= 0)
        {
            StartCoroutine(DoLeave());
        }
    }

    private IEnumerator DoLeave()
    {
        // Waits for a trait choice the last card may have opened.
        while (MessageBox.IsOpenAndBlocking)
        {
            yield return null;
        }

        SoundEffectsController.PlayRandomFootStepSound();
        yield return RunPlayer(_playerStart, 16f);
        EndSequence();
    }
}
