/*
 * Builds quest objects by cloning quest assets stored under the Resources folder's Quests path,
 * then fills in per-game fields such as the world area, the boss target or the discovered flag.
 * Save and Load turn a quest into bytes and back: first a type byte, then a signed world-area
 * index for quests that carry one, then whatever the quest writes itself. Load goes through the
 * same Create methods used for new quests, so a reloaded quest starts from the asset's defaults
 * before quest.LoadObjects reads the rest of its stream.
 */
using UnityEngine;

public static class QuestFactory {

	public static DiscoveryQuest CreateDiscoverWorld(WorldArea worldArea) {
		var quest = CloneResource<DiscoveryQuest>("Quests/Discover World");
		// The clone, not the loaded asset, gets the area, so quests of the same kind in other
		// areas stay separate.
		quest.WorldArea = worldArea;
		// The flag is set here rather than taken from the asset; CreateVisitAllWorlds and
		// CreateKillAllBosses also start their quests discovered.
		quest.Discovered = true;
		return quest;
	}

	public static DeliveryQuest CreateGetAncientTreasure() {
		return CloneResource<DeliveryQuest>("Quests/Ancient Treasure");
	}

	public static Quest CreateDoomClock() {
		return CloneResource<Quest>("Quests/Doom Clock");
	}

	public static DeliveryQuest CreateDeliverLetter() {
		return CloneResource<DeliveryQuest>("Quests/Deliver Letter");
	}

	public static BuildQuest CreateBuildAMonument(WorldArea worldArea) {
		var quest = CloneResource<BuildQuest>("Quests/Build A Monument");
		quest.WorldArea = worldArea;
		return quest;
	}

	public static BuildQuest CreateBuildAWonder(WorldArea worldArea) {
		var quest = CloneResource<BuildQuest>("Quests/Build A Wonder");
		quest.WorldArea = worldArea;
		return quest;
	}

	public static BuildQuest CreateBuildACathedral(WorldArea worldArea) {
		var quest = CloneResource<BuildQuest>("Quests/Build A Cathedral");
		quest.WorldArea = worldArea;
		return quest;
	}

	public static ClearQuest CreateFindOasis(WorldArea worldArea) {
		var quest = CloneResource<ClearQuest>("Quests/Find Oasis");
		quest.WorldArea = worldArea;
		return quest;
	}

	public static ClearQuest CreateClearForests(WorldArea worldArea) {
		var quest = CloneResource<ClearQuest>("Quests/Clear Forests");
		quest.WorldArea = worldArea;
		return quest;
	}

	public static ClearQuest CreateClearSand(WorldArea worldArea) {
		var quest = CloneResource<ClearQuest>("Quests/Clear Sand");
		quest.WorldArea = worldArea;
		return quest;
	}

	public static ClearQuest CreateSwordInStone(WorldArea worldArea) {
		var quest = CloneResource<ClearQuest>("Quests/Sword In Stone");
		quest.WorldArea = worldArea;
		return quest;
	}

	public static ClearQuest CreateHiddenCave(WorldArea worldArea) {
		var quest = CloneResource<ClearQuest>("Quests/Hidden Cave");
		quest.WorldArea = worldArea;
		return quest;
	}

	public static ClearQuest CreateClearLairs(WorldArea worldArea) {
		var quest = CloneResource<ClearQuest>("Quests/Clear Lairs");
		quest.WorldArea = worldArea;
		return quest;
	}

	public static Quest CreateConnectStations() {
		return CloneResource<Quest>("Quests/Connect Stations");
	}

	public static ChecklistQuest CreateVisitAllWorlds() {
		var quest = CloneResource<ChecklistQuest>("Quests/Visit All Worlds");
		quest.Discovered = true;
		return quest;
	}

	public static KillAllBossesQuest CreateKillAllBosses() {
		var quest = CloneResource<KillAllBossesQuest>("Quests/Kill All Bosses");
		quest.Discovered = true;
		return quest;
	}

	public static KillQuest CreateKillBoss(Character target, int difficulty, int fameBonus=0) {
		var quest = CloneResource<KillQuest>("Quests/Kill Boss");
		quest.Target = target;
		// This adds to the reward the asset already holds rather than replacing it. For example,
		// difficulty 3 with fameBonus 500 raises it by 3 * 1000 + 500 = 3500.
		quest.FameReward += difficulty * 1000 + fameBonus;
		return quest;
	}

	/// <summary>
	/// Loads the asset of type T at the given Resources path and returns a copy made by
	/// Object.Instantiate, so callers can change fields without touching the shared asset. If no
	/// such asset is found at the path, it returns null.
	/// </summary>
	private static T CloneResource<T>(string path) where T : Object {
		T original = Resources.Load<T>(path);
		T clone = null;
		if (original != null) {
			clone = Object.Instantiate(original);
		}
		return clone;
	}

	/// <summary>
	/// Writes the header that the matching Load expects. A null quest is written as a single zero
	/// byte with a warning, and this method writes nothing more for it.
	/// </summary>
	public static void Save(Quest quest, System.IO.BinaryWriter writer) {
		if (quest == null) {
			writer.Write((byte) 0);
			Debug.LogWarning("Saving null quest");
		}
		else {
			writer.Write((byte) quest.Type);

			// Only quests derived from WorldAreaQuest get an index byte. It is cast to sbyte, so
			// it can only hold indices from -128 to 127.
			var worldAreaQuest = quest as WorldAreaQuest;
			
			if (worldAreaQuest != null) {
				var worldArea = worldAreaQuest.WorldArea;
				var index = GameManager.Instance.World.GetWorldAreaIndex(worldArea);
				writer.Write((sbyte) index);
			}

			quest.SaveObjects(writer);
		}
	}

	/// <summary>
	/// Reads the stream in the order Save wrote it and rebuilds the quest through the Create
	/// methods. The QuestType.NULL value yields null with a log message, and nothing more is read.
	/// </summary>
	public static Quest Load(System.IO.BinaryReader reader) {
		Quest quest = null;
		var questType = (QuestType) reader.ReadByte();

		if (questType != QuestType.NULL) {
			WorldArea worldArea = null;

			// These cases must be exactly the quest types whose Save wrote an index byte. A type
			// missing here, or an extra one, shifts every later read in the stream.
			switch (questType) {
				case QuestType.BuildCathedral:
				case QuestType.BuildMonument:
				case QuestType.BuildWonder:
				case QuestType.ClearForests:
				case QuestType.ClearLairs:
				case QuestType.ClearSand:
				case QuestType.DiscoverWorld:
				case QuestType.FindOasis:
				case QuestType.HiddenCave:
				case QuestType.SwordInStone: {
					var worldAreaIndex = reader.ReadSByte();
					worldArea = GameManager.Instance.World.WorldAreas[worldAreaIndex];
				}
				break;
				default:
					break;
			}

			switch (questType) {
				case QuestType.AncientTreasure:
					quest = CreateGetAncientTreasure();
					break;
				case QuestType.BuildCathedral:
					quest = CreateBuildACathedral(worldArea);
					break;
				case QuestType.BuildMonument:
					quest = CreateBuildAMonument(worldArea);
					break;
				case QuestType.BuildWonder:
					quest = CreateBuildAWonder(worldArea);
					break;
				case QuestType.ClearForests:
					quest = CreateClearForests(worldArea);
					break;
				case QuestType.ClearLairs:
					quest = CreateClearLairs(worldArea);
					break;
				case QuestType.ClearSand:
					quest = CreateClearSand(worldArea);
					break;
				case QuestType.ConnectStations:
					quest = CreateConnectStations();
					break;
				case QuestType.DeliverLetter:
					quest = CreateDeliverLetter();
					break;
				case QuestType.DiscoverWorld:
					quest = CreateDiscoverWorld(worldArea);
					break;
				case QuestType.DoomClock:
					quest = CreateDoomClock();
					break;
				case QuestType.FindOasis:
					quest = CreateFindOasis(worldArea);
					break;
				case QuestType.HiddenCave:
					quest = CreateHiddenCave(worldArea);
					break;
				case QuestType.KillAllBosses:
					quest = CreateKillAllBosses();
					break;
				case QuestType.KillBoss:
					// The quest is created with no target and difficulty 0, so no fame is added
					// here. Any further state comes only from LoadObjects below.
					quest = CreateKillBoss(null, 0);
					break;
				case QuestType.SwordInStone:
					quest = CreateSwordInStone(worldArea);
					break;
				case QuestType.VisitAllWorlds:
					quest = CreateVisitAllWorlds();
					break;
				default:
					// An unknown type byte stops loading with an exception instead of returning a
					// quest.
					throw new System.Exception("Invalid quest type loaded: "+questType);
			}
			// Reads the quest's own data, which Save wrote last through SaveObjects.
			quest.LoadObjects(reader);
		}
		else {
			Debug.Log("Quest Load Failed. QuestType == "+questType);
		}

		return quest;
	}
}
