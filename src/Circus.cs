/*
 * Supplies its bonus card flips, 4 by default, as the description argument.
 */
using UnityEngine;

public class Circus : Node
{
	public int BonusCardFlips = 4;
	protected override string[] GetDescriptionArgs() { return new string[] { BonusCardFlips.ToString() }; }
}
