/*
 * Asset describing a town skin: its localization keys, sprites, tributes, stat bonus, spawn delay,
 * traits, crafting set and optional special requirements.
 */
using UnityEngine;
using I2.Loc;

[CreateAssetMenu(menuName = "Hero Generations/Town Skin")]
public class TownType : ScriptableObject
{
	public string NameKey;
	
	public Sprite WoldSprite;
	public Sprite EventSprite;
	
	[Space]
	public Loot[] Tributes;
	
	public int StatBonusValue;
	
	public int SpawnDelay;
	
	[Space]
	public Equipment[] Traits;
	
	[Space]
	public NodeType[] CraftingSet;
	
	[Header("Special Requirements (Optional):")]
	
	[Space]
	public string RequirementsKey;
	public StatBonusType StatBonusTribute;
	public EquipmentType[] EquipmentTributes;
	
	public string SpecialDescription = string.Empty;
	
	[Space]
	[Header("To be removed:")]
	public bool UseStatBonusTribute = true;
	
	#region Localization
	
	public string GetName()
	{
		// Looks up the display name through I2 Localization using NameKey.
		return ScriptLocalization.Get(NameKey);
	}
	
	public string GetRequirements()
	{
		// Looks up the localized requirements text from RequirementsKey.
		return ScriptLocalization.Get(RequirementsKey);
	}
	
	#endregion
}
