/*
 * Clears itself and adds a copy of its loot when the player's strength meets the requirement, and
 * draws new random loot each generation.
 */
using UnityEngine;

public class GiantGrave : ClearableNode
{
	public override void DoAction()
	{
		if( _player.Strength >= RequiredStrength )
		{
			_clearedHandler.Cleared = true;
			if( Loot != null )
			{
				AddLoot( LootFactory.Copy( Loot ) );
			}
		}

		// Reported whether or not the strength check passed.
		ReportActionComplete();
	}

	public override void OnNewGenerationStarted()
	{
		base.OnNewGenerationStarted();

		Loot = LootFactory.RandomLoot( 2 );
	}
}
