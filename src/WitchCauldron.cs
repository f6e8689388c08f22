/*
 * A cauldron node that, once the player enters, queues an action which rolls a random reward and a
 * lifespan cost. DoLootReceive draws a payout of 1 to 10 and a boost type, possibly a critical hit
 * or fail, then shows positive and negative loot through the HUD callout before reporting
 * completion. Initialize and LoadObjects both raise the spray particles one sorting order above
 * the node's renderer.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class WitchCauldron : Node
{
	protected Player _player;
	
	#region MonoBehaviour Methods
	
	protected override void Awake()
	{
		base.Awake();
	
		GameManager gameManager = GameManager.Instance;
		_player = gameManager.Player;
	}
	
	#endregion
	
	#region Node Implementation
	
	public override void Initialize ()
	{
		base.Initialize();
		
		ParticleSystemRenderer spray = GetComponentInChildren<ParticleSystemRenderer>();
		
		spray.sortingOrder = this.Renderer.sortingOrder + 1;
	}
	
	public override void PlayerEnters()
	{
		GameManager.Instance.AddAction(this, 0);
	}
	
	public override void DoAction()
	{
		StartCoroutine(DoLootReceive());
	}
	
	#endregion
	
	private IEnumerator DoLootReceive ()
	{
		Loot lootPositive = null;
		Loot lootNegative = null;
		bool criticalHit = false;
		bool criticalFail = false;

		int payOut = Random.Range(1, 11); // 1 - 10
		// Cases 0 and 1 both give Strength, so Strength is twice as likely as Damage or a trait.
		int boostType = Random.Range(0, 4); // Strength x2, Damage x1, Trait x1
		
		// Payouts 8 to 10 (three in ten) can turn critical: a one in eight hit, otherwise a one in
		// eleven fail.
		if (payOut >= 8) // if good draw, then there is also a chance of critical hit/fail
		{
			if (Random.Range(0, 8) == 1)
			{
				criticalHit = true;
			}
			else if (Random.Range(0, 11) == 1)
			{
				criticalFail = true;	
			}
		}
		
		if (criticalHit)
		{
			SoundEffectsController.Play(SoundType.FameBig, 1f, 1f);
			
			switch (boostType)
			{
				case 0:
				case 1:
					// A critical Strength boost adds 5, so a payout of 9 gives 14.
					lootPositive = LootFactory.Create(StatBonusType.Strength, payOut + 5);
					break;

				case 2:
					lootPositive = LootFactory.Create(StatBonusType.Damage, payOut);
					break;
					
				case 3:
					lootPositive = LootFactory.RandomTrait(1);
					break;				
			}
			
			lootNegative = null;
		}
		else if (criticalFail)
		{
			SoundEffectsController.Play(SoundType.WitchesBrew, 1f, 1f);
			
			lootPositive = null;
			// A critical fail gives nothing and costs 5 lifespan.
			lootNegative = LootFactory.Create(StatBonusType.Lifespan, -5);
		}
		else
		{
			SoundEffectsController.Play(SoundType.WitchesBrew, 1f, 1f);
			
			// regular payout
			switch (boostType)
			{
				case 0:
				case 1:
					lootPositive = LootFactory.Create(StatBonusType.Strength, payOut);
					break;

				case 2:
					// Halves and rounds down, so a payout of 7 gives 3 Damage.
					lootPositive = LootFactory.Create(StatBonusType.Damage, (int)Mathf.Floor(payOut / 2f));
					break;
					
				case 3:
					lootPositive = LootFactory.RandomTrait(1);
					break;				
			}
			
			// Every regular brew costs 3 lifespan alongside its reward.
			lootNegative = LootFactory.Create(StatBonusType.Lifespan, -3);			
		}
		
		// Reward callout plays before the cost, each awaited in turn.
		if (lootPositive != null)
		{
			_player.PlayVictory();
			yield return GameManager.Instance.HudCalloutHost.GiveToPlayer(lootPositive, null);
		}
		
		if (lootNegative != null)
		{
			_player.PlayRecoil();
			yield return GameManager.Instance.HudCalloutHost.GiveToPlayer(lootNegative, null);
		}
		
		ReportActionComplete();
	}
	
	public override string GetName ()
	{
		return GetTypeName();
	}
	
	public override void LoadObjects (BinaryReader reader)
	{
		base.LoadObjects(reader);
	
		ParticleSystemRenderer spray = GetComponentInChildren<ParticleSystemRenderer>();
		
		// Same sorting fix as Initialize, for nodes restored from a save.
		spray.sortingOrder = this.Renderer.sortingOrder + 1;
	}	
}
