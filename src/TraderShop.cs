/*
 * On each player entry, fills the shop's parallel Items and Prices lists so each held item (Item1,
 * Item2) is paired with a money bonus, then lets the base shop run.
 */
using UnityEngine;
using System.IO;

public class TraderShop : Shop
{
	public override void PlayerEnters()
	{
		Items.Clear ();
		Prices.Clear ();
		
		if (_player.Item1!= null)
		{
			// Payout is half the price plus that half scaled by ShopDiscount; for example, price
			// 100 with discount 0.2 gives 50 + 10 = 60.
			Items.Add (LootFactory.Create(StatBonusType.Money, Mathf.RoundToInt(_player.Item1.Price/2f + _player.Item1.Price/2f * _player.Abilities.ShopDiscount)));
			Prices.Add (_player.Item1);
		}
		
		if (_player.Item2!= null)
		{
			Items.Add (LootFactory.Create(StatBonusType.Money, Mathf.RoundToInt(_player.Item2.Price/2f + _player.Item2.Price/2f * _player.Abilities.ShopDiscount)));
			Prices.Add (_player.Item2);
		}
		
		base.PlayerEnters ();
	}
	
	public override string GetName ()
	{
		return GetTypeName ();
	}
}
