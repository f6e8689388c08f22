/*
 * A town variant that counts down generations toward a doom event. It opens nearby areas as the
 * count drops and pulses red when the count nears its end. When the count reaches zero with no
 * boss present, the tower is marked cleared, a boss spawns with a kill quest, and a meteor timer
 * starts that can destroy the neighbours of a town in the player's area. Clearing every offering
 * pot in the area raises the count and marks the tower's quest complete. Once the boss is gone,
 * the next year change reseals the tower with the count at 15.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DoomTower : Town
{
	/// <summary>
	/// Generations left before the tower breaks. Initialize sets it to 16, while pot bonuses,
	/// resealing and loading cap it at 15.
	/// </summary>
	public int GenerationsToDoom = 16;
	/// <summary>
	/// Years until the next meteor check while the boss lives: 30 after a strike, 3 after a miss or
	/// a break.
	/// </summary>
	public int MeteorTimer = 30;

	NodeClearedHandler _clearedHandler;

	List<OfferingPot> _offeringPots;

	protected override void Awake()
	{
		base.Awake();

		_clearedHandler = GetComponent<NodeClearedHandler>();

		_mateCountLimit = 1;
	}

	public override void Initialize()
	{
		RefreshTownType();
		base.Initialize();

		GenerationsToDoom = 16;

		_clearedHandler.Initialize();

		RefreshOfferingPots();
	}

	void RefreshOfferingPots()
	{
		// Unsubscribes from the previously found pots first, so refreshing again does not attach
		// the handler twice to the same pot.
		if( _offeringPots != null )
		{
			for( int i = 0; i < _offeringPots.Count; ++i )
			{
				var clearedHandler = _offeringPots[i].GetComponent<NodeClearedHandler>();
				clearedHandler.NodeCleared -= OnOfferingPotCleared;
			}
		}

		_offeringPots = HostWorldArea.FindNodes<OfferingPot>();

		for( int i = 0; i < _offeringPots.Count; ++i )
		{
			var clearedHandler = _offeringPots[i].GetComponent<NodeClearedHandler>();
			clearedHandler.NodeCleared += OnOfferingPotCleared;
		}
	}

	protected override Hero CreateMate( bool rare = false )
	{
		// On average one mate in ten has the player's own gender. Otherwise a male player gets a
		// female mate and a female player a male one. Any other player gender always gets a male
		// mate.
		bool sameGender = Random.value < 0.1f;
		Gender gender = Gender.Male;
		if( ((_player.Gender == Gender.Male) && !sameGender) || 
			(_player.Gender == Gender.Female && sameGender) )
		{
			gender = Gender.Female;
		}

		Hero mate = CharacterFactory.CreateSpiritMate( CharacterType.SpiritMate, 100 );
		mate.Initialize();
		mate.Gender = gender;
		mate.FacingLeft = true;
		mate.MateStartYear = GameManager.Instance.CurrentYear;
		mate.Died += OnMateDied;

		mate.gameObject.SetActive( false );
		mate.transform.SetParent( transform, false );

		int age = _player.Life.Age;
		// Passes the player's age clamped to 16–66, so a player aged 12 gives 16 and one aged 80
		// gives 66.
		mate.Life.Initialize( 99, Mathf.Clamp( age, 16, 66 ) );

		mate.MateDifficulty = 6;
		mate.MateRequirement = LootFactory.Create( StatBonusType.Fame, 30000 );

		// skip generating mate; just give traits
		int count = 2;
		// Two traits are picked independently, so the same one can come twice. With an empty trait
		// list, null is passed to ReceiveLoot.
		for( int i = 0; i < count; ++i )
		{
			Equipment trait = null;

			if( _townType.Traits.Length > 0 )
			{
				trait = _townType.Traits[Random.Range( 0, _townType.Traits.Length )];
			}

			mate.ReceiveLoot( trait );
		}

		return mate;
	}

	void OnOfferingPotCleared( Node node )
	{
		// Every pot in the area must be cleared; the first uncleared one ends the check.
		bool allCleared = true;

		for( int i = 0; i < _offeringPots.Count; ++i )
		{
			if( !_offeringPots[i].Cleared )
			{
				allCleared = false;
				break;
			}
		}

		if( allCleared )
		{
			// Adds three generations but caps the result at 15: a count of 4 becomes 7, and 13
			// becomes 15.
			GenerationsToDoom = Mathf.Min( GenerationsToDoom + 3, 15 );

			for( int i = 0; i < _offeringPots.Count; ++i )
			{
				// Pots are reset, so the next bonus needs another full round of clearing.
				_offeringPots[i].Cleared = false;
			}

			if( !Quest.Complete )
			{
				Quest.Complete = true;
			}
		}
	}

	public override void SpawnHero()
	{
		// do nothing
	}

	public override void RefreshTownType()
	{
		TownType = GetTownType( "DoomTower" );

		RefreshMates( false );
	}

	protected override void OnYearChanged( int currentYear )
	{
		Debug.Log("DoomTower year changed");

		// With no boss, a cleared tower means its boss has been defeated, so the tower is resealed
		// here.
		if( HostWorldArea.Boss == null )
		{
			if( _clearedHandler != null && _clearedHandler.Cleared )
			{
				Debug.Log( "Resealing the Doom Tower!" );

				GenerationsToDoom = 15;

				for( int i = 0; i < _offeringPots.Count; ++i )
				{
					_offeringPots[i].Cleared = false;
				}

				if( _clearedHandler != null )
				{
					_clearedHandler.Cleared = false;
				}

				RefreshMates( false );

				RefreshMateCountCallout();
				GetComponent<Fader>().StopColorLerp();
				GetComponent<SpriteRenderer>().color = Color.white;

				Toaster.ToastInfo info = GameManager.Instance.Toaster.CreateToastInfo( I2.Loc.ScriptLocalization.Get( "World Saved!" ), I2.Loc.ScriptLocalization.Get( "World Saved Message" ), GetComponent<SpriteRenderer>().sprite, string.Empty, true );
				GameManager.Instance.Toaster.Show( info );
			}
		}
		else
		{
			// While the boss lives, the meteor timer drops by one each year.
			--MeteorTimer;
			if( MeteorTimer <= 0 )
			{
				bool meteor = false;

				// Players in volcano or meadow areas are never struck. Elsewhere, the first town
				// whose type is neither Slum nor Kingdom loses its neighbours.
				if( !(GameManager.Instance.Player.HostWorldArea is VolcanoWorldArea) &&
					!(GameManager.Instance.Player.HostWorldArea is MeadowWorldArea) )
				{
					List<Node> nodeList = GameManager.Instance.Player.HostWorldArea.FindNodes( NodeType.Town );
					if( nodeList != null && nodeList.Count > 0 )
					{
						for( int townIndex = 0; townIndex < nodeList.Count; townIndex++ )
						{
							if( ((Town)nodeList[townIndex]).TownType.name != "Slum" && ((Town)nodeList[townIndex]).TownType.name != "Kingdom" )
							{
								((Town)nodeList[townIndex]).DestroyNeighbors();
								meteor = true;
								Debug.Log( "Meteoring a Town in player area" );
								break;
							}
						}
					}
				}

				// A strike waits 30 years for the next one, and a miss retries after 3. For
				// example, a player staying in a meadow area triggers a check every 3 years.
				if( meteor )
				{
					MeteorTimer = 30;
				}
				else
				{
					MeteorTimer = 3;
				}
			}
		}
	}

	void OnDoomTowerBroken()
	{
		// The cleared flag makes the boss and its quest appear only once per break.
		if( !_clearedHandler.Cleared )
		{
			_clearedHandler.Cleared = true;

			MeteorTimer = 3;

			HostWorldArea.SpawnBoss();
			AddCharacter( HostWorldArea.Boss, true, false );

			Quest quest = QuestFactory.CreateKillBoss( HostWorldArea.Boss, HostWorldArea.Difficulty, 500 );
			quest.Discovered = true;
			GameManager.Instance.QuestManager.AddQuest( quest, HostWorldArea, true );

			SoundEffectsController.PlayBossSound( HostWorldArea.Boss.BossClass );
		}
	}

	void Meteor( Town targetTown )
	{
	}

	protected override void RefreshMateCountCallout()
	{
		if( _mateCountCallout != null )
		{
			_mateCountCallout.gameObject.SetActive( gameObject.activeSelf );

			_mateCountCallout.Text = GenerationsToDoom.ToString();
			// At 1 the callout bounces, at 0 or below it is hidden, and at any other value it is
			// shown still.
			if( GenerationsToDoom == 1 )
			{
				_mateCountCallout.gameObject.SetActive( true );
				_mateCountCallout.Scaler.Bounce();
			}
			else if( GenerationsToDoom <= 0 )
			{
				_mateCountCallout.gameObject.SetActive( false );
				_mateCountCallout.Scaler.Stop();
			}
			else
			{
				_mateCountCallout.gameObject.SetActive( true );
				_mateCountCallout.Scaler.Stop();
			}

			if( gameObject.activeSelf )
			{
				_mateCountCallout.StartTracking( transform );
			}
		}
	}

	public override void OnNewGenerationStarted()
	{
		// Counts down before the checks below so they see the new value. The count keeps falling
		// below 0 while the boss lives.
		GenerationsToDoom--;
		RefreshMates( false );

		// announce break
		if( GenerationsToDoom <= 0 && !_clearedHandler.Cleared && HostWorldArea.Boss == null )
		{
			Debug.Log( "The World is Ending!!!" );
			OnDoomTowerBroken();
		}

		if( GenerationsToDoom <= 1 )
		{
			// The fading check keeps a pulse that is already running from being restarted each
			// generation.
			if( GetComponent<Fader>() && !GetComponent<Fader>().isColorFading() )
			{
				GetComponent<Fader>().BounceColor( 1.5f, Color.white, new Color( 0.9f, 0, 0, 1 ), -1 );
			}
		}
		else
		{
			GetComponent<Fader>().StopColorLerp();
			GetComponent<SpriteRenderer>().color = Color.white;
		}

		// The base update runs after the tower's own countdown and colour changes.
		base.OnNewGenerationStarted();

		// From 14 down, each generation reopens the cells in the 3×3 block around the tower whose
		// squared distance from it is at most 1.
		if( GenerationsToDoom <= 14 )
		{
			// open the surrounding neighbors of the Doom Tower
			int radius = 1;  // only open one area around
			float radiusSq = radius * radius;
			Coords coords = WorldAreaCoords;
			Coords testCoords = new Coords();
			for( testCoords.y = coords.y - radius; testCoords.y <= coords.y + radius; ++testCoords.y )
			{
				for( testCoords.x = coords.x - radius; testCoords.x <= coords.x + radius; ++testCoords.x )
				{
					if( testCoords.SqrDistance( coords ) <= radiusSq )
					{
						HostWorldArea.Open( testCoords );
					}
				}
			}
		}
	}

	public override string GetTypeName()
	{
		return I2.Loc.ScriptLocalization.Get( NameKey );
	}

	public override string GetName()
	{
		return GetTypeName();
	}

	public override void SaveObjects( BinaryWriter writer )
	{
		base.SaveObjects( writer );

		// Both values are stored as single bytes; the countdown is signed, as it goes on below 0
		// while the boss lives.
		writer.Write( (sbyte)GenerationsToDoom );
		writer.Write( (byte)MeteorTimer );
	}

	public override void LoadObjects( BinaryReader reader )
	{
		base.LoadObjects( reader );

		GenerationsToDoom = reader.ReadSByte();
		// Loaded values are clamped to the game's ceilings. For example, a 16 saved right after
		// Initialize loads as 15.
		if( GenerationsToDoom > 15 )
		{
			GenerationsToDoom = 15;
		}
		MeteorTimer = reader.ReadByte();
		if( MeteorTimer > 30 )
		{
			MeteorTimer = 30;
		}

		// Pots are looked up again after loading so their cleared events reach this tower.
		RefreshOfferingPots();
	}
}
