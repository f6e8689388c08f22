/*
 * Gives its loot to a player with at least 70 strength, then marks itself cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwordInStone : ClearableNode {
    private int _generationsToRefresh;

	public override bool HasAction() {
		bool hasAction = false;

		if (base.HasAction()) {
			Player player = GameManager.Instance.Player;
			if (player.Strength >= 70) {
				hasAction = true;
			}
        }

		return hasAction;
	}

	public override void DoAction() {
		StartCoroutine(DoGiveLoot());
	}

	protected virtual IEnumerator DoGiveLoot() {
		GameManager.Instance.Player.PlayVictory();
        yield return new WaitForSeconds(0.3f);
		SoundEffectsController.Play(SoundType.PickupItem);
		_clearedHandler.Cleared = true;
		// This is a two-generation countdown before the loot is replaced.
		_generationsToRefresh = 2;
		Scaler.Pulse();

		CalloutHost calloutHost = GameManager.Instance.HudCalloutHost;
		yield return calloutHost.GiveToPlayer(Loot);

		ReportActionComplete();
	}

    public override void OnNewGenerationStarted() {
        _generationsToRefresh--;
        // With the countdown at 2, the first generation leaves 1 and the second reaches 0, so the
        // loot is rerolled and the countdown reset. The countdown also runs while the stone is
        // uncleared.
        if (_generationsToRefresh <= 0) {
            _generationsToRefresh = 2;
            // The int overload of UnityEngine Random.Range excludes its upper bound, so the second
            // argument is 1 or 2.
            Loot = LootFactory.RandomItem(LootCategory.Combat, Random.Range(1, 3));
        }
    }

    public override string GetName() {
        return GetTypeName();
    }
}
