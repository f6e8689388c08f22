/*
 * A clearable forest that gives its loot to the player when its action runs. It skips the victory
 * and hand-over when there is no loot or the loot is a stat bonus of type None. Each generation it
 * becomes uncleared and gets new random loot. Both Initialize and LoadObjects assign the area
 * skin's sprites before calling the base.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class Forest : ClearableNode
{
	public Forest()
	{
	}

	public bool IsHaunted
	{
		get;
		set;
	}

	public override void Initialize()
	{
		_clearedHandler.InitialSprites = HostWorldArea.Skin.Forest;
		_clearedHandler.ClearedSprites = HostWorldArea.Skin.ForestCleared;

		base.Initialize();
	}

	public override void DoAction()
	{
		StartCoroutine( DoLootReceive() );
	}

	IEnumerator DoLootReceive()
	{
		// Marked cleared before any waiting, so the forest counts as cleared while the hand-over
		// plays.
		Cleared = true;

		StatBonus bonus = Loot as StatBonus;
		if( Loot == null || (bonus != null && bonus.Type == StatBonusType.None) )  // issue #154
		{
			
		}
		else
		{
			_player.PlayVictory();
			yield return GameManager.Instance.HudCalloutHost.GiveToPlayer( Loot );
		}

		// Reached on both branches, so the action completes even when nothing is given.
		ReportActionComplete();
	}

	public override void OnNewGenerationStarted()
	{
		Cleared = false;
		Loot = LootFactory.RandomLoot( 1 );
	}

	public override void SaveObjects( BinaryWriter writer )
	{
		base.SaveObjects( writer );

		writer.Write( IsHaunted );
	}

	public override void LoadObjects( BinaryReader reader )
	{
		_clearedHandler.InitialSprites = HostWorldArea.Skin.Forest;
		_clearedHandler.ClearedSprites = HostWorldArea.Skin.ForestCleared;

		base.LoadObjects( reader );

		IsHaunted = reader.ReadBoolean();
	}
}
