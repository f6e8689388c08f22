/*
 * A cave that stays hidden until a year change finds the player at 10000 fame or more and its area
 * discovered; it then shows itself and queues its action. Hidden is stored as the renderer's
 * visibility, so revealing the cave and showing its sprite are the same step. When run at turn
 * start, the action plays a special event and finishes when that event does. Otherwise it gives
 * its money loot if the player is on the node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class HiddenCave : ClearableNode
{
	public HiddenCave()
	{
	}

	public bool Hidden
	{
		get { return !Renderer.enabled; }
		set { Renderer.enabled = !value; }
	}

	protected override void Awake()
	{
		base.Awake();

		GameManager.Instance.YearChanged += OnYearChanged;
	}

	protected override void OnDestroy()
	{
		GameManager.Instance.YearChanged -= OnYearChanged;

		base.OnDestroy();
	}

	public override void Initialize()
	{
		base.Initialize();

		Hidden = true;
	}

	public override bool HasAction()
	{
		return base.HasAction() && !Hidden;
	}

	public override void DoAction()
	{
		if( GameManager.Instance.State == GameManager.GameState.TurnStarting )
		{
			// Subscribed before DoEvent; the handler unsubscribes itself, so the event reports
			// completion once.
			GameManager.Instance.SpecialEventManager.ActionComplete += OnDiscoveryComplete;
			GameManager.Instance.SpecialEventManager.DoEvent( SpecialEventManager.SpecialEventType.CaveOfLegend, gameObject );
		}
		else if( Characters.Contains( _player ) )
		{
			StartCoroutine( DoLootReceive() );
		}
	}

	void OnDiscoveryComplete( IActionable obj )
	{
		GameManager.Instance.SpecialEventManager.ActionComplete -= OnDiscoveryComplete;
		ReportActionComplete();
	}

	IEnumerator DoLootReceive()
	{
		_player.PlayVictory();

		Cleared = true;

		yield return GameManager.Instance.HudCalloutHost.GiveToPlayer( Loot );

		ReportActionComplete();
	}

	public override void OnNewGenerationStarted()
	{
		Loot = LootFactory.Create( StatBonusType.Money, 10000 );
	}

	void OnYearChanged( int currentYear )
	{
		// A cleared cave stays hidden. A player with 9999 fame must wait for a later year change
		// after reaching 10000.
		if( Hidden && !Cleared && _player.Fame >= 10000 && HostWorldArea.IsDiscovered )
		{
			Hidden = false;
			GameManager.Instance.AddAction( this, 0 );
		}
	}

	public override string GetName()
	{
		return GetTypeName();
	}

	public override void SaveObjects( BinaryWriter writer )
	{
		base.SaveObjects( writer );

		writer.Write( Hidden );
	}

	public override void LoadObjects( BinaryReader reader )
	{
		base.LoadObjects( reader );

		Hidden = reader.ReadBoolean();
	}
}
