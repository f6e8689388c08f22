/*
 * Runs one map character as a Unity component: its stats, four equipment slots, lifespan, node
 * placement and turn actions. The stat and slot setters report a PropertyChanged event only when a
 * value really changes, and the slot setters also update the sprite rig and rebuild the derived
 * CharacterAbilities. Awake gathers components, and Initialize must then run once to set up life
 * and subscribe to lifespan events, unless Load has already done that. A turn works through Move,
 * which glides or snaps to the controller's target node, or through DoAction, which runs a combat
 * event and waits for any flee moves before raising ActionComplete. Save and Load use the same
 * field order, and cross-object links are written and read in a separate second pass through
 * SaveConnections and LoadConnections.
 */
using System;
using System.IO;
using System.Collections;
using Spriter2UnityDX;
using UnityEngine;
using I2.Loc;

public class Character : MonoBehaviour, IActionable, IPropertyChangeNotifier
{
	public bool Dead
	{
		// True as soon as either the total lifespan or the remaining life is at or below zero.
		get { return Life.Lifespan <= 0 || Life.RemainingLife <= 0; }
	}
	
	/// <summary>
	/// Set by Initialize and by Load, so the setup in InitializeInternal and the lifespan event
	/// subscriptions happen only once.
	/// </summary>
	protected bool _initialized;
	public bool IsFodder { get; set; }
	public bool IsBoss = false;
	public BossType BossClass = BossType.None;
	public enum BossType
	{
		None = 0,
		Dragon = 1,
		SandWurm = 2,
		SpiritStatue = 3,
		Crab = 4,
		ShadowKing = 5,		
		Demon = 6
	}
	
	public event Action<StatBonus> StatBonusReceived;
	public event Action<Character> MoveStarted;
	public event Action<Character> MoveComplete;
	public event Action<Character> Died;
	/// <summary>
	/// Raised when this character's turn action ends: directly through ReportActionComplete, when
	/// combat ends with no one fleeing, or after the last flee move finishes.
	/// </summary>
	public event Action<IActionable> ActionComplete;
	public event PropertyChangedDelegate PropertyChanged;
	
	/// <summary>
	/// Hides the Unity object name with 'new' and reads and writes that same name, reporting "Name"
	/// only when it actually changes.
	/// </summary>
	public new string Name
	{
		get { return name; }
		set
		{
			if (name != value)
			{
				name = value;
				ReportPropertyChange("Name", name);
			}
		}
	}
	
	private int _strength = 20;
	public int Strength
	{
		get { return _strength; }
		set
		{
			if (_strength != value)
			{
				_strength = value;
				ReportPropertyChange("Strength", _strength);
			}
		}
	}

	private int _damage = 5;
	public int Damage
	{
		get { return _damage; }
		set
		{
			if (_damage != value)
			{
				_damage = value;
				ReportPropertyChange("Damage", _damage);
			}
		}
	}
	
	private int _fame;
	public int Fame
	{
		get { return _fame; }
		set
		{
			if (_fame != value)
			{
				_fame = value;
				ReportPropertyChange("Fame", _fame);
			}
		}	
	}

	private int _money;
	public int Money
	{
		get { return _money; }
		set
		{
			if (_money != value)
			{
				_money = value;
				ReportPropertyChange("Money", _money);
				
				// For the player only, every change copies gold to the platform object and asks
				// for an achievement check whenever the new total is 20000 or more. For example,
				// 19990 to 20010 triggers a check, and so does a later change from 20010 to 20500.
				if(this is Player && Platform.Instance)
				{
					Platform.Instance.m_nGold = _money;
					
					if(Platform.Instance.m_nGold >= 20000)
					{
						Platform.Instance.CheckAchievementConditions();
					}
				}
			}	
		}
	}
	
	private int _armor;
	public int Armor
	{
		get { return _armor; }
		set
		{
			if (_armor != value)
			{
				_armor = value;
				ReportPropertyChange("Armor", _armor);
			}	
		}
	}

	private Gender _gender;
	public Gender Gender
	{
		get { return _gender; }
		set
		{
			if (_gender != value)
			{
				_gender = value;
				ReportPropertyChange("Gender", _gender);
			}
		}
	}
	
	public CharacterAbilities Abilities { get; private set; }
	/// <summary>
	/// Created in Awake with four slots: indices 0 and 1 are traits, and 2 and 3 are items. Trait1,
	/// Trait2, Item1 and Item2 map onto these indices in that order.
	/// </summary>
	public Equipment[] Equipment { get; private set; }
	public Equipment Trait1
	{
		get { return Equipment[0]; }
		set
		{
			// Assigning the same reference does nothing. Otherwise the slot is stored, its sprite
			// (or null to clear it) goes to the rig, abilities are rebuilt, and the change is
			// reported. This order matters because listeners then see the updated abilities.
			if (Equipment[0] != value)
			{
				Equipment[0] = value;

				Sprite headWearSprite = null;
				
				if (Equipment[0] != null)
				{
					headWearSprite = Equipment[0].EquiptSprites[0];
				}
				
				if (Rig != null)
				{
					Rig.SetPart(CharacterRigPart.Headwear, headWearSprite);
				}
				
				RefreshAbilities();
				ReportPropertyChange("Trait1", Equipment[0]);
			}
		}
	}
	public Equipment Trait2
	{
		get { return Equipment[1]; }
		set
		{
			if (Equipment[1] != value)
			{
				Equipment[1] = value;

				Sprite armorSprite = null;
				
				if (Equipment[1] != null)
				{
					// Unlike the other slots, this one uses the second sprite of the equipment and
					// puts it on the armor part of the rig.
					armorSprite = Equipment[1].EquiptSprites[1];
				}
				
				if (Rig != null)
				{
					Rig.SetPart(CharacterRigPart.Armor, armorSprite);
				}
				
				RefreshAbilities();
				ReportPropertyChange("Trait2", Equipment[1]);
			}
		}
	}
	public Equipment Item1
	{
		get { return Equipment[2]; }
		set 
		{
			if (Equipment[2] != value)
			{
				Equipment[2] = value;

				Sprite frontHandSprite = null;
				
				if (Equipment[2] != null)
				{
					frontHandSprite = Equipment[2].EquiptSprites[0];
				}
				
				if (Rig != null)
				{
					Rig.SetPart(CharacterRigPart.Item_Front, frontHandSprite);
				}
				
				RefreshAbilities();
				ReportPropertyChange("Item1", Equipment[2]);
			}
		}
	}
	public Equipment Item2
	{
		get { return Equipment[3]; }
		set
		{
			if (Equipment[3] != value)
			{
				Equipment[3] = value;

				Sprite backHandSprite = null;
				
				if (Equipment[3] != null)
				{
					backHandSprite = Equipment[3].EquiptSprites[0];
				}
				
				if (Rig != null)
				{
					Rig.SetPart(CharacterRigPart.Item_Back, backHandSprite);
				}
				
				RefreshAbilities();
				ReportPropertyChange("Item2", Equipment[3]);
			}
		}
	}
	public Loot MateRequirement { get; set; }
	public int MateStartYear { get; set; }
	
	public int MateDifficulty { get; set; }
	public int MatingBonusAmount()
	{
		// Gives no bonus below difficulty 2, then 500 per level above 1. For example, difficulty 4
		// gives (4-1)*500 = 1500.
		if(MateDifficulty < 2)
		{
			return 0;
		}
		
		return ((MateDifficulty - 1) * 500);
	}
	
	public string MateDifficultyLevelName()
	{
		// Difficulties 0 to 6 map to localized titles, and level 3 depends on gender. Any other
		// value falls back to the generic "Mate" title.
		switch(MateDifficulty)
		{
			case 0:
			case 1:
				return ScriptLocalization.Get("Commoner");
			case 2:
				return ScriptLocalization.Get("Nice Catch");
			case 3:
				if(Gender == Gender.Male)
				{
					return ScriptLocalization.Get("Hunk");
				}
				else
				{
					return ScriptLocalization.Get("Beauty");
				}
			case 4:
				return ScriptLocalization.Get("Stunning");
			case 5:
				return ScriptLocalization.Get("Royalty");
			case 6:
				return ScriptLocalization.Get("Legendary");
		}
		
		return  ScriptLocalization.Get("Mate");
	}
	
	public Loot GetMateRequirement(Character potentialMate = null)
	{
		Loot result = MateRequirement;
		StatBonus requiredStat = MateRequirement as StatBonus;
		
		// Only a stat requirement checked against a given mate is scaled. Any other loot type, or
		// a call with no mate, returns MateRequirement as it is.
		if ((potentialMate != null) && (requiredStat != null))
		{
			StatBonus stat = LootFactory.Create(requiredStat.Type, requiredStat.Value) as StatBonus;

			float discount = 0.0f;
			if (potentialMate.Abilities != null) discount = potentialMate.Abilities.MateDiscountPercent;

			// The value is rounded after scaling by the mate's summed discount. For example, a
			// 1000 requirement with a 0.25 discount becomes 750. A mate with no Abilities gets no
			// discount.
			stat.Value = Mathf.RoundToInt(stat.Value * (1.0f - discount));
			result = stat;
		}
		
		return result;
	}	
	
	public EntityRenderer Renderer { get; private set; }
	public virtual int SortingOrder
	{
		get { return Renderer.SortingOrder; }
		set { Renderer.SortingOrder = value; }
	}

	public CharacterRig Rig { get; set; }
	public virtual Color HairColor
	{
		get { return Rig.HairColor; }
		set { Rig.HairColor = value; }
	}

	public WorldArea HostWorldArea
	{
		get
		{
			// Null when the character is on no node. WorldAreaCoords below has no such check and
			// needs HostNode to be set.
			WorldArea result = null;

			if (HostNode != null)
			{
				result = HostNode.HostWorldArea;
			}

			return result;
		}
	}

	public Coords WorldAreaCoords
	{
		get
		{
			return HostNode.WorldAreaCoords;
		}
	}

	private Node _hostNode;
	public Node HostNode
	{
		get { return _hostNode; }
		set
		{
			// Moving to a new node first removes this character from the old node, then adds it to
			// the new one, so node membership follows this property. Setting the current node
			// again does nothing.
			if (_hostNode != value)
			{
				if (_hostNode != null)
				{
					_hostNode.RemoveCharacter(this);
				}

				_hostNode = value;

				if (_hostNode != null)
				{
					_hostNode.AddCharacter(this, false, true);
				}
			}
		}
	}
	
	public LifespanTracker Life { get; private set; }
	public CharacterController Controller { get; private set; }
	
	private Animator _animator;
	protected GameObject _facingMirror;
	protected GameManager _gameManager;
	private Coroutine _moveCoroutine;
	private int _fleeingCount;
	
	protected virtual void Awake()
	{
		_gameManager = GameManager.Instance;
		// Components are gathered here so that later steps can rely on them.
		_animator = GetComponentInChildren<Animator>();
		Renderer = GetComponentInChildren<EntityRenderer>();

		Transform trans = transform.Find("FacingMirror");
		if (trans != null) _facingMirror = trans.gameObject;
		Rig = GetComponentInChildren<CharacterRig>();
		Life = GetComponent<LifespanTracker>();
		// The slot array must exist before RefreshAbilities, which loops over it. Controller is
		// fetched only afterwards, so this first refresh skips the player's move recalculation.
		Equipment = new Equipment[4];
		RefreshAbilities();
		
		Controller = GetComponent<CharacterController>();
		
		FacingLeft = UnityEngine.Random.value > 0.5f;
	}
	public Vector2 EventScale = new Vector2(1.75f,1.75f);

	public void Initialize()
	{
		// A character restored by Load already has _initialized set, so calling this afterwards
		// neither overwrites its loaded life nor subscribes the life events a second time.
		if (!_initialized)
		{
			InitializeInternal();
			Life.RemainingLifeChanged += OnRemainingLifeChanged;
			Life.LifespanReached += OnLifespanReached;
			
			_initialized = true;
		}
	}
	
	protected virtual void InitializeInternal()
	{
		if (IsBoss)
		{
			// Bosses always have 15 years of health
			Life.Initialize(15,0);
			
			// Writing the fields directly reports no Strength or Damage change. Only the Name
			// assignment below notifies listeners.
			_damage = 10;
			_strength = 60;
			
			if (HostWorldArea != null)
			{
				// Adds 40 strength for each difficulty step above 1. For example, difficulty 3
				// gives 60 + 40*2 = 140.
				_strength += (40 * (HostWorldArea.Difficulty-1));
			}
			
			Name = NameFactory.GenerateName(NameType.BOSSMONSTER);
		}
		else
		{
			Life.Initialize(4, 0);
			
			if (Gender == Gender.Female)
			{
				Name = NameFactory.GenerateName(NameType.HEROFIRSTFEMALE);
			}
			else
			{
				Name = NameFactory.GenerateName(NameType.HEROFIRST);
			}
		}
		
		Controller.Initialize();
	}
	
	protected virtual void Start()
	{
		// Starts the current animation at a random point so that characters do not animate in
		// step. Then all values are pushed to any listeners.
		AnimatorStateInfo animatorStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
		_animator.SetTime(UnityEngine.Random.Range(0, animatorStateInfo.length));

		ReportPropertyValues();
	}

	protected virtual void OnRemainingLifeChanged(int remainingLife)
	{
		ReportPropertyChange("Life", Life);
		ReportPropertyChange("RemainingLife", remainingLife);
	}

	public void OnLifespanReached(LifespanTracker life)
	{
		// Unsubscribing before Die keeps a single subscription from running the death sequence
		// twice.
		life.LifespanReached -= OnLifespanReached;
		Debug.Log("Character lifespan reached: " + this);
		Die();
	}
	
	private IEnumerator PlayDeath()
	{
		// Fades alpha from 1 to 0 over one second. Lerp clamps at 1 second, so alpha becomes
		// exactly 0 and the loop ends. After the fade, non-players are destroyed on the next year
		// change.
		float startTime = Time.time;
		
		while (Renderer != null && Renderer.Alpha != 0.0f)
		{
			yield return null;
			float time = Time.time - startTime;
			Renderer.Alpha = Mathf.Lerp(1.0f, 0.0f, time);
		}
		
		if (!(this is Player))
		{
			GameManager.Instance.YearChanged += DestroyGameObject;
		}
	}
	
	protected virtual void Die()
	{
		// Died is raised before the fade starts. A coroutine cannot run on an inactive object, so
		// in that case the fade is skipped and destruction is queued for the next year change
		// straight away.
		if (_animator) _animator.Stop();
		if (Rig != null) Rig.enabled = false;
		
		if (Died != null)
		{
			Died(this);
		}
		
		if(gameObject.activeInHierarchy)
		{
			StartCoroutine(PlayDeath());
		}
		else if (!(this is Player))
		{
			GameManager.Instance.YearChanged += DestroyGameObject;
		}
	}
	
	private void DestroyGameObject(int currentYear)
	{
		// Unsubscribes first so that the handler runs only once. Comparing with null in Unity's
		// way skips objects that are already destroyed.
		GameManager.Instance.YearChanged -= DestroyGameObject;
		if (!this.Equals(null) && gameObject != null) Destroy(gameObject);
	}

	public void Move()
	{
		// Stops a glide that is still running, so two glides never fight over the position.
		if (_moveCoroutine != null)
		{
			StopCoroutine(_moveCoroutine);
		}

		if (MoveStarted != null)
		{
			MoveStarted(this);
		}
		
		// Toggle different characters active based on whether the host node or
		// target node are active
		gameObject.SetActive((this is Player) || HostNode.gameObject.activeSelf || 
		                     (Controller.TargetNode != null && Controller.TargetNode.gameObject.activeSelf));

		// Only a non-jump controller with a different, set target on an active object glides.
		// Every other case snaps to the target at once, or just completes if there is no target.
		if (!(Controller is JumpController) && Controller.TargetNode != null && HostNode != Controller.TargetNode && gameObject.activeSelf)
		{
			if (_facingMirror != null)
			{
				Vector2 scale = _facingMirror.transform.localScale;
				
				// A positive mirror scale means facing left, so these checks turn the character
				// toward the target only when it currently faces away from it.
				if (Controller.TargetNode.transform.position.x > transform.position.x && scale.x > 0) // To the right of where i am facing
				{
					FacingLeft = false;
				}
				else if (Controller.TargetNode.transform.position.x < transform.position.x && scale.x < 0) // To the left of where i am facing
				{
					FacingLeft = true;
				}
			}
			
			_moveCoroutine = StartCoroutine(DoMove());
		}
		else
		{
			if (Controller.TargetNode != null)
			{
				JumpController jc = Controller as JumpController;
				if ((jc != null) && jc.IsJumpingThisTurn())
				{
					// A jump this turn plays smoke at both the old and the new node.
					HostNode.PlayEffect("FX/TransformSmoke2", true, 1.5f);
					Controller.TargetNode.PlayEffect("FX/TransformSmoke2", true, 1.5f);
				}
					
					
				HostNode = Controller.TargetNode;
				transform.position = Controller.TargetNode.transform.position;
			}

			// In the snap path MoveComplete is raised synchronously, before Move returns, even
			// when there was no target to move to.
			if (MoveComplete != null)
			{
				MoveComplete(this);
			}
		}
	}

	private IEnumerator DoMove()
	{
		if (this is Player)
		{
			SoundEffectsController.PlayRandomFootStepSound();
		}
		
		Vector3 startPos = transform.position;
		Vector3 targetPos = Controller.TargetNode.transform.position;
		float startTime = Time.time;

		Moving = true;
		
		while (transform.position != targetPos)
		{
			yield return null;
			// The glide always lasts 0.3 seconds. Lerp clamps at 1, so the position ends exactly
			// on the target and the loop exits.
			transform.position = Vector3.Lerp(startPos, targetPos, (Time.time - startTime) / 0.3f);
		}
		
		Moving = false;

		// HostNode changes only after arrival, so the character stays listed on its old node while
		// it moves.
		HostNode = Controller.TargetNode;

		if (MoveComplete != null)
		{
			MoveComplete(this);
		}
	}

	public bool Moving
	{
		// Mirrors the animator's "Moving" flag. The setter is ignored until the animator is
		// initialized.
		get { return _animator.GetBool("Moving"); }
		set
		{
			if (_animator.isInitialized)
			{
				_animator.SetBool("Moving", value);
			}
		}
	}

	public bool FacingLeft
	{
		get
		{
			bool result = false;
			
			if (_facingMirror != null)
			{
				// A positive x scale on the mirror object means facing left. Without a mirror this
				// reads false and the setter does nothing.
				result = _facingMirror.transform.localScale.x > 0;
			}
			
			return result;
		}
		set
		{
			if (_facingMirror != null)
			{
				Vector2 scale = _facingMirror.transform.localScale;
				
				// Flips the sign of the scale only when it disagrees with the requested facing, so
				// setting the same facing twice has no effect.
				if ((value && scale.x < 0) || (!value && scale.x > 0))
				{
					scale.x = -scale.x;
					_facingMirror.transform.localScale = scale;
				}
			}
		}
	}

	public void PlayVictory()
	{
		SetTrigger("Victory");
	}

	public void PlayAttack()
	{
		SetTrigger("Attack_front");
	}

	public void PlayRecoil()
	{
		SetTrigger("Recoil");
	}

	private void SetTrigger(string name)
	{
		// Triggers sent before the animator is initialized are dropped.
		if (_animator.isInitialized)
		{
			_animator.SetTrigger(name);
		}
	}

	public bool IsIdle()
	{
		return _animator.GetCurrentAnimatorStateInfo(0).IsName("Idle");
	}

	public virtual bool HasAction()
	{
		// Only have an action if not dead (ie. player died in combat)
		return !Dead;
	}

	public virtual void DoAction()
	{
		if (!Dead)
		{
			Debug.Log("In Character.DoAction for " + this);

			EventView eventView = GameManager.Instance.EventView;
			// Subscribes before starting the event so that the end of combat is caught and can
			// lead to ActionComplete.
			eventView.ActiveChanged += OnCombatEventActiveChanged;
			eventView.StartEvent(EventType.Combat, this);
		}
		else
		{
			ReportActionComplete();
		}
	}

	void OnCombatEventActiveChanged(bool active)
	{
		// When the event closes, the character and the player are each counted as fleeing if their
		// target differs from their host node, and each is moved. Every finished move calls
		// FleeComplete. ActionComplete is raised here only if neither needed to move.
		if (!active)
		{
			Debug.Log(this.name + " EOD battle over");
			GameManager.Instance.EventView.ActiveChanged -= OnCombatEventActiveChanged;
			
			// Combat is over
			Player player = GameManager.Instance.Player;
			
			_fleeingCount = 0;
			
			if (!Dead)
			{
				if (Controller.TargetNode != HostNode)
				{
					_fleeingCount++;
					MoveComplete += FleeComplete;
					Move();
				}
			}

			if (!player.Dead)
			{
				if (player.Controller.TargetNode != player.HostNode)
				{
					_fleeingCount++;
					player.MoveComplete += FleeComplete;
					player.Move();
				}
			}
			
			if (_fleeingCount <= 0 && ActionComplete != null)
			{
				ActionComplete(this);
			}
		}
	}

	private void FleeComplete(Character fleeingCharacter)
	{
		// Unsubscribes from whichever character finished, then raises ActionComplete once the
		// count drops to zero or below.
		fleeingCharacter.MoveComplete -= FleeComplete;
		_fleeingCount--;
		
		if (_fleeingCount <= 0 && ActionComplete != null)
		{
			ActionComplete(this);
		}
	}
	
	public void TryDamageNode()
	{
		// Damage is applied only when the abilities give nonzero node damage, the host node has a
		// TownImprovement with a Life, and the node is not a BuildLocation. The action is reported
		// as complete in every case.
		if (Abilities.NodeDamageValue != 0)
		{
			TownImprovement ti = HostNode.GetComponent<TownImprovement>();
			
			if (Abilities.NodeDamageValue != 0 && ti != null && ti.Life != null && !(HostNode is BuildLocation))
			{
				HostWorldArea.Open(WorldAreaCoords);
				
				// Shows the loss as a negative lifespan callout that rises from the character and
				// is removed after 0.5 seconds.
				Callout c = GameManager.Instance.WorldCalloutHost.Add(LootFactory.Create(StatBonusType.Lifespan, -Abilities.NodeDamageValue));
				c.GrowUp(transform);
				
				PlayAttack();
				SoundEffectsController.Play(SoundType.Dmg2, 0.2f, 1.0f);
				
				Destroy(c.gameObject, 0.5f);
				ti.Life.Lifespan += -Abilities.NodeDamageValue;
			}
		}
		
		ReportActionComplete();
	}

	public int GetAvailableLootIndex(Loot loot)
	{
		// Returns a position within the pair, 0 or 1, not an index into Equipment. Null gives -1
		// and non-equipment loot gives 0. Equipment gets the first empty slot of its pair, traits
		// fall back to 0 when both are full, and items give -1 when both are full. For example, an
		// item with only Item1 full checks Equipment[2], finds Equipment[3] empty, and returns 1.
		int result = 0;

		if (loot == null)
		{
			result = -1;
		}
		else
		{
			Equipment equipment = loot as Equipment;
			
			if (equipment != null)
			{
				result = -1;

				int offset = 0;
				
				if (!equipment.IsTrait)
				{
					offset = 2;
				}
				
				if (Equipment[offset] == null)
				{
					result = 0;
				}
				else if (Equipment[1 + offset] == null)
				{
					result = 1;
				}
				else if (equipment.IsTrait)
				{
					result =  0;
				}
				
			}
		}

		return result;
	}

	public bool HasLoot(Loot loot)
	{
		// A stat bonus counts as held when the current stat is at least its value. Equipment must
		// be one of the same objects in the slots. Any other loot gives false.
		bool result = false;
		
		StatBonus statBonus = loot as StatBonus;
		
		if (statBonus != null)
		{
			result = GetStat(statBonus.Type) >= statBonus.Value;
		}
		else
		{
			Equipment equipment = loot as Equipment;
			
			if (equipment != null)
			{
				for (int index = 0; index < Equipment.Length; index++)
				{
					if (Equipment[index] != null && Equipment[index] == equipment)
					{
						result = true;
						break;
					}
				}
			}
		}
		
		return result;
	}
	
	public bool HasEquipment(EquipmentType equipmentType)
	{
		bool result = false;
		
		for (int index = 0; index < Equipment.Length; index++)
		{
			if (Equipment[index] != null && Equipment[index].Type == equipmentType)
			{
				result = true;
				break;
			}
		}
		
		return result;
	}

	public void ReceiveLoot(Loot loot)
	{
		Equipment equipment = loot as Equipment;

		if (equipment != null)
		{
			if (equipment.IsTrait)
			{
				// Traits fill the first empty trait slot. When a player receives a trait and holds
				// any Guide equipment, the towns of the host area are revealed.
				if (Trait1 == null)
				{
					Trait1 = equipment;
				}
				else if (Trait2 == null)
				{
					Trait2 = equipment;
				}
				
				if (this is Player)
				{
					if(HasEquipment(EquipmentType.Guide))
					{
						HostWorldArea.RevealTowns(false);
					}
				}
			}
			else
			{
				if (Item1 == null)
				{
					Item1 = equipment;
				}
				else if (Item2 == null)
				{
					Item2 = equipment;
				}
				else
				{
					// A third item cannot be equipped, so it is placed as loot on the host node.
					HostNode.AddLoot(loot);
				}
			}
		}
		else
		{
			StatBonus statBonus = loot as StatBonus;
			
			if (statBonus != null)
			{
				// Stat bonuses change the stat first and then raise StatBonusReceived.
				AdjustStat(statBonus.Type, statBonus.Value);
				
				if (StatBonusReceived != null)
				{
					StatBonusReceived(statBonus);
				}
			}
		}
	}
	
	private void AdjustStat(StatBonusType statType, int value)
	{
		// Goes through the properties so that change notifications and the player's gold handling
		// still run. Unknown stat types are ignored.
		switch (statType)
		{
			case StatBonusType.Fame:
			{
				Fame += value;
				break;
			}
			case StatBonusType.Lifespan:
			{
				// A player aged 150 or more gains no lifespan, but losses still apply.
				if(this is Player && Life.Age >= 150.0f && value > 0)
				{
					Debug.Log("no life gain " + Life.Age);
				}
				else
				{
					Life.Lifespan += value;
				}
				break;
			}
			case StatBonusType.Strength:
			{
				Strength += value;
				break;
			}
			case StatBonusType.Money:
			{
				Money += value;
				break;
			}
			case StatBonusType.Damage:
			{
				Damage += value;
				break;
			}
			case StatBonusType.Armor:
			{
				Armor += value;
				break;
			}
			default:
			{
				break;
			}
		}
	}
	
	public bool RemoveLoot(Loot loot)
	{
		bool result = false;
		
		StatBonus statBonus = loot as StatBonus;
		
		if (statBonus != null)
		{
			// A stat is removed only when it can be paid in full. For example, Money 80 against a
			// 100 bonus returns false and changes nothing.
			if (GetStat(statBonus.Type) >= statBonus.Value)
			{
				AdjustStat(statBonus.Type, -statBonus.Value);
				result = true;
			}
		}
		else
		{
			Equipment equipment = loot as Equipment;
			
			if (equipment != null)
			{
				for (int index = 0; index < Equipment.Length; index++)
				{
					if (Equipment[index] == equipment)
					{
						RemoveEquipment(index);
						result = true;
						break;
					}
				}
			}
		}
		
		return result;
	}

	public Equipment RemoveEquipment(int index)
	{
		Equipment result = null;

		// Clears through the slot properties so the rig and abilities update. An index outside 0
		// to 3 returns null and changes nothing.
		if (index >= 0 && index < Equipment.Length)
		{
			result = Equipment[index];

			switch (index)
			{
				case 0:
				{
					Trait1 = null;
					break;
				}
				case 1:
				{
					Trait2 = null;
					break;
				}
				case 2:
				{
					Item1 = null;
					break;
				}
				case 3:
				{
					Item2 = null;
					break;
				}
				default:
				{
					break;
				}
			}
		}

		return result;
	}

	public void DropItem(int index)
	{
		// The index counts from 0 within the item pair and is mapped to slot index + 2. The item
		// is placed on the host node before its slot is cleared.
		if (Equipment[index + 2] != null)
		{
			HostNode.AddLoot(Equipment[index + 2]);

			if (this is Player)
			{
				SoundEffectsController.Play(SoundType.DropItem, 1.0f, 1.0f);
			}

			if (index == 0)
			{
				Item1 = null;
			}
			else
			{
				Item2 = null;
			}
		}
	}

	private void RefreshAbilities()
	{
		// Rebuilt from nothing on every change: numeric effects are summed across the slots, and
		// flags are combined with OR.
		Abilities = new CharacterAbilities();

		for (int index = 0; index < Equipment.Length; index++)
		{
			if (Equipment[index] != null)
			{
				Abilities.RepairValue += Equipment[index].RepairValue;
				Abilities.WalkOnWater |= Equipment[index].WalkOnWater;
				Abilities.WalkOnRocks |= Equipment[index].WalkOnRocks;
				Abilities.BlocksEnvironmentalDamage |= Equipment[index].BlocksEnvironmentDamage;
				Abilities.StealPercent += Equipment[index].StealPercent;
				Abilities.NodeDamageValue += Equipment[index].NodeDamageValue;
				Abilities.CombatRunFameDiscount += Equipment[index].CombatRunFameDiscount;
				Abilities.CombatWinFameBonus += Equipment[index].CombatWinFameBonus;
				Abilities.GoldMineBonus += Equipment[index].GoldMineBonus;
				Abilities.GraveStoneBonus += Equipment[index].GraveStoneBonus;
				Abilities.LifeStealValue += Equipment[index].LifeStealValue;
				Abilities.CombatKillFameBonus += Equipment[index].CombatKillFameBonus;
				
				Abilities.ShopDiscount += Equipment[index].ShopDiscount;
				Abilities.MateDiscountPercent += Equipment[index].MateDiscountPercent;
				
				Abilities.MapKnowledge |= Equipment[index].MapKnowledge;
				Abilities.SummonAirship |= Equipment[index].SummonAirship;
				
				Abilities.FarmGoldBonus += Equipment[index].FarmGoldBonus;
			}
		}
		
		// Equipment changes can change the player's possible moves, so recalculate them
		if(this is Player && Controller != null)
		{
			Controller.RefreshPossibleMoves(false, true);
		}
	}

	public int GetStat(StatBonusType type)
	{
		int result = 0;

		// Stat types not listed here read as 0.
		switch (type)
		{
			case StatBonusType.Fame:
			{
				result = Fame;
				break;
			}
			case StatBonusType.Lifespan:
			{
				result = Life.Lifespan;
				break;
			}
			case StatBonusType.Strength:
			{
				result = Strength;
				break;
			}
			case StatBonusType.Damage:
			{
				result = Damage;
				break;
			}
			case StatBonusType.Money:
			{
				result = Money;
				break;
			}
			case StatBonusType.Armor:
			{
				result = Armor;
				break;
			}
			default:
			{
				break;
			}
		}

		return result;
	}
	
	protected void ReportPropertyChange(string propertyName, object value)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(propertyName, value);
		}
	}

	public void ReportPropertyValues()
	{
		// Reports every value even when unchanged, so listeners get a full snapshot. Life is
		// reported even when null, but RemainingLife only when Life exists.
		ReportPropertyChange("Name", name);
		ReportPropertyChange("Fame", _fame);
		ReportPropertyChange("Money", _money);
		ReportPropertyChange("Strength", _strength);
		ReportPropertyChange("Damage", _damage);
		ReportPropertyChange("Armor", _armor);
		ReportPropertyChange("Gender", _gender);
		ReportPropertyChange("Life", Life);
		if (Life != null) ReportPropertyChange("RemainingLife", Life.RemainingLife);
		ReportPropertyChange("Trait1", Trait1);
		ReportPropertyChange("Trait2", Trait2);
		ReportPropertyChange("Item1", Item1);
		ReportPropertyChange("Item2", Item2);
	}
	
	protected void ReportActionComplete()
	{
		if (ActionComplete != null)
		{
			ActionComplete(this);
		}
	}

	public virtual GameObject CreatePreviewGameObject()
	{
		// Clones the object that parents the renderer, for use as a preview.
		return Instantiate(Renderer.transform.parent.gameObject);
	}

	public virtual void Save(BinaryWriter writer)
	{
		// Load reads these fields in exactly this order and with these widths: strength as Int16,
		// damage, armor and mate difficulty as bytes, and gender as a "female" boolean. The rig
		// block is written only when a rig is present, so the loading character must have the same
		// rig setup.
		writer.Write(name);
		
		writer.Write(_fame);
		writer.Write(_money);
		writer.Write((Int16)_strength);
		writer.Write((byte)_damage);
		writer.Write((byte)_armor);
		writer.Write(Gender == Gender.Female);
		
		LootFactory.Save(MateRequirement, writer);
		writer.Write((Int16)MateStartYear);
		writer.Write((byte)MateDifficulty);
		
		if (Rig != null)
		{
			Rig.Save(writer);
		}

		for (int i = 0; i < Equipment.Length; i++)
		{
			LootFactory.Save(Equipment[i], writer);
		}
		
		Life.Save(writer);
		writer.Write(FacingLeft);
	}

	public virtual void Load(BinaryReader reader)
	{
		// Stats are written to the backing fields and raise no change events. The slots are
		// assigned through their properties, which update the rig and report the changes.
		name = reader.ReadString();
		
		_fame = reader.ReadInt32();
		_money = reader.ReadInt32();
		_strength = reader.ReadInt16();
		_damage = reader.ReadByte();
		_armor = reader.ReadByte();
		_gender = reader.ReadBoolean() ? Gender.Female : Gender.Male;
		
		
		MateRequirement = LootFactory.Load(reader);
		MateStartYear = reader.ReadInt16();
		MateDifficulty = reader.ReadByte();
		
		if (Rig != null)
		{
			Rig.Load(reader);
		}
		
		Trait1 = LootFactory.Load(reader) as Equipment;
		Trait2 = LootFactory.Load(reader) as Equipment;
		Item1 = LootFactory.Load(reader) as Equipment;
		Item2 = LootFactory.Load(reader) as Equipment;
		Life.Load(reader);

		// Subscribes to the life events here and sets _initialized below, standing in for
		// Initialize on a restored character.
		Life.RemainingLifeChanged += OnRemainingLifeChanged;
		Life.LifespanReached += OnLifespanReached;
		
		FacingLeft = reader.ReadBoolean();
		// Abilities are rebuilt once more after all slots and the facing are restored.
		RefreshAbilities();
		
		_initialized = true;
	}
	
	public virtual void SaveConnections(BinaryWriter writer)
	{
		// Second pass for links to other objects. Only filled slots write data, so LoadConnections
		// depends on the same slots having been filled by Load.
		Controller.SaveConnections(writer);

		for (int i = 0; i < Equipment.Length; i++)
		{
			if (Equipment[i] != null)
			{
				Equipment[i].SaveConnections(writer);
			}
		}
	}
	
	public virtual void LoadConnections(BinaryReader reader)
	{
		Controller.LoadConnections(reader);

		for (int i = 0; i < Equipment.Length; i++)
		{
			if (Equipment[i] != null)
			{
				Equipment[i].LoadConnections(reader);
			}
		}
		
		// Toggle different characters active based on whether the host node or
		// target node are active
		gameObject.SetActive(HostNode.gameObject.activeSelf);
	}
}

/// <summary>
/// Holds the combined equipment effects that Character.RefreshAbilities builds. A new instance
/// starts with every effect at zero or false.
/// </summary>
public class CharacterAbilities
{
	public CharacterAbilities()
	{
		RepairValue = 0;
		WalkOnWater = false;
		WalkOnRocks = false;
		BlocksEnvironmentalDamage = false;
		StealPercent = 0.0f;
		NodeDamageValue = 0;
		CombatRunFameDiscount = 0.0f;
		CombatWinFameBonus = 0.0f;
		GoldMineBonus = 0.0f;
		GraveStoneBonus = 0.0f;
		LifeStealValue = 0;
		CombatKillFameBonus = 0.0f;
		AreaStrengthBuff = 0.0f;
		ShopDiscount = 0.0f;
		MateDiscountPercent = 0.0f;
		MapKnowledge = false;
		SummonAirship = false;
		FarmGoldBonus = 0.0f;
	}
	
	public int RepairValue { get; set; }
	public bool WalkOnWater { get; set; }
	public bool WalkOnRocks { get; set; }
	public bool BlocksEnvironmentalDamage { get; set; }
	public float StealPercent { get; set; }
	public int NodeDamageValue { get; set; }
	public float CombatRunFameDiscount { get; set; }
	public float CombatWinFameBonus { get; set; }
	public float GoldMineBonus { get; set; }
	public float GraveStoneBonus { get; set; }
	public int LifeStealValue { get; set; }
	public float CombatKillFameBonus { get; set; }
	public float AreaStrengthBuff { get; set; }
	public float ShopDiscount { get; set; }
	public float MateDiscountPercent { get; set; }
	public bool MapKnowledge { get; set; }
	public bool SummonAirship { get; set; }
	public float FarmGoldBonus { get; set; }
}
