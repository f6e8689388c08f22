/*
 * A hazard character that, when it acts, strikes the player with lightning for its Damage as lost
 * lifespan, unless the player blocks environmental damage, and then reports completion. Its draw
 * order is read and written through its own SpriteRenderer. DestroyGameObject detaches itself from
 * YearChanged before destroying the object.
 */
using System.Collections;

using UnityEngine;

public class Thunderstorm : Character
{
    private Animator _fxAnimator;

    // Properties
    public SpriteRenderer SpriteRenderer { get; private set; }

    public override int SortingOrder
    {
        get { return SpriteRenderer.sortingOrder; }
        set { SpriteRenderer.sortingOrder = value; }
    }

    /// <summary>
    /// Caches the animator and renderer. SortingOrder relies on the renderer, so it must not be
    /// used before Awake.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _fxAnimator = GetComponent<Animator>();
        SpriteRenderer = GetComponent<SpriteRenderer>();
    }
    
    protected override void InitializeInternal()
    {
        base.InitializeInternal();

        // Base init
        Name = I2.Loc.ScriptLocalization.Get("Thunderstorm Name");

        // Equips a Flyer item on creation.
        ReceiveLoot(LootFactory.Create(EquipmentType.Flyer));

        IsFodder = false;
        IsBoss = false;
    }

	// Message Methods
    private void DestroyGameObject(int currentYear)
    {
        GameManager.Instance.YearChanged -= DestroyGameObject;

        if (!Equals(null) && gameObject != null)
        { // Can't seem to avoid a MissingReferenceException with various checks
            Destroy(gameObject);
        }
    }

    public override void DoAction()
    {
        StartCoroutine(DoLootReceive());
    }

    private IEnumerator DoLootReceive()
    {
        // Don't damage the player if they have blocks environmental damage
        if (GameManager.Instance.Player && !GameManager.Instance.Player.Abilities.BlocksEnvironmentalDamage)
        {
            SoundEffectsController.Play(SoundType.Thunderclap, 1f, 1f);
            _fxAnimator.Play("Lightning");

            // Lose life to the player
            Loot lootNegative = LootFactory.Create(StatBonusType.Lifespan, -Damage);
            // Damage is negated into a lifespan loss, so a Damage of 5 gives -5 lifespan.
            if (lootNegative != null)
            {
                GameManager.Instance.Player.PlayRecoil();       // Animate the player to give it juice
                yield return GameManager.Instance.HudCalloutHost.GiveToPlayer(lootNegative, null);
            }    
        }

        // Reached whether or not the strike happened, so a blocked storm still completes its
        // action.
        ReportActionComplete();
    }

    public override GameObject CreatePreviewGameObject()
    {
        // The preview is a full clone of this storm's object.
        return Instantiate<GameObject>(gameObject);
    }
}
