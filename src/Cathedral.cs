/*
 * Supplies its mating fame bonus, 2500 by default, as the description argument.
 */
using UnityEngine;

public class Cathedral : Node
{
	public int MatingFameBonus = 2500;
	protected override string[] GetDescriptionArgs() { return new string[] { MatingFameBonus.ToString() }; }
}
