/*
 * Holds the game's list of quests and listens to their events to keep a new-info count, show
 * toasts and queue finished quests. It hands out their fame rewards one by one as an action run by
 * GameManager. It also saves and loads the quest list, storing for each quest the world area it
 * was listed under in the quests window. LoadObjects must run before LoadConnections, since
 * connections are read back in list order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using UnityEngine;

public class QuestManager : MonoBehaviour, IActionable {
	public event Action<IActionable> ActionComplete;
	public event Action<Quest> QuestComplete;

	public QuestsWindow QuestsWindow { get; private set; }

	private List<Quest> _quests;
	private Dictionary<Quest, sbyte> _questWorldAreaIndices;
	private int _newInfoCount;
    private Queue<Quest> _pendingCompletedQuests;
	private FamePanel _famePanel;
	private Player _player;
	private CalloutHost _calloutHost;
	private Toaster _toaster;

	/// <summary>
	/// Shows the fame panel's quest pip whenever at least one quest has new info; Clear sets the
	/// count back to zero.
	/// </summary>
	public int NewInfoCount {
		get { return _newInfoCount; }
		private set {
			_newInfoCount = value;
			if (_newInfoCount > 0) {
				_famePanel.QuestPipVisible = true;
			}
			else {
				_famePanel.QuestPipVisible = false;
			}
		}
	}

	void Awake() {
		_quests = new List<Quest>();
		_questWorldAreaIndices = new Dictionary<Quest, sbyte>();

		// The true argument lets the search find a QuestsWindow that is inactive.
		QuestsWindow = GameObject.Find("HUDCanvas").GetComponentInChildren<QuestsWindow>(true);
		QuestsWindow.gameObject.SetActive(true); //This is here to trigger Awake on the QuestsWindow.
		_pendingCompletedQuests = new Queue<Quest>();

		// These values come from GameManager.Instance, so its fields must already be set when this
		// Awake runs.
		_famePanel = GameManager.Instance.FamePanel;
		_player = GameManager.Instance.Player;
		_calloutHost = GameManager.Instance.HudCalloutHost;
		_toaster = GameManager.Instance.Toaster;
	}

	public void AddQuest(Quest quest, WorldArea worldArea=null, bool addToWindow=true) {
		if (quest != null) {
			// A quest already in the list is not subscribed or counted again, but it is still
			// passed to the window below.
			if (!_quests.Contains(quest)) {
				_quests.Add(quest);
				quest.DiscoveredChanged += OnQuestDiscoveredChanged;
				quest.CompleteChanged += OnQuestCompleteChanged;
				quest.NewInfoChanged += OnQuestNewInfoChanged;
				if (quest.NewInfo) {
					NewInfoCount++;
				}
			}

			if (addToWindow && quest.AddToWindow) {
				QuestsWindow.AddQuest(quest, worldArea);

				if (worldArea != null) {
					// The index is kept only for quests shown in the window with an area.
					// Dictionary.Add throws if the same quest arrives here twice with an area.
					_questWorldAreaIndices.Add(quest, (sbyte) GameManager.Instance.World.GetWorldAreaIndex(worldArea));
				}
			}
		}
		else {
			Debug.LogError("AddQuest failed: Quest is null.");
		}
	}

	public void AddQuests(List<Quest> quests, WorldArea worldArea=null) {
		for (var i = 0; i < quests.Count; i++) {
			AddQuest(quests[i], worldArea);
		}
	}

	void OnQuestDiscoveredChanged(Quest quest) {
		if (quest.Discovered) {
			_toaster.Show(I2.Loc.ScriptLocalization.Get("New Quest!"), quest.GetName(), quest.Icon);
		}
	}

	void OnQuestNewInfoChanged(Quest quest) {
		if (quest.NewInfo) {
			NewInfoCount++;
		}
		else {
			NewInfoCount--;
		}
	}

	void OnQuestCompleteChanged(Quest quest) {
		if (quest.Complete) {
			_pendingCompletedQuests.Enqueue(quest);
			// Only the first pending quest registers this manager with GameManager. Later ones
			// join the queue, which the waiting or running DoGetQuestRewards drains.
			if (_pendingCompletedQuests.Count == 1) {
				GameManager.Instance.AddAction(this);
			}
			if (QuestComplete != null) {
				QuestComplete(quest);
			}
		}
	}

	public bool HasAction() {
		return _pendingCompletedQuests.Count > 0;
	}

	public void DoAction() {
		StartCoroutine(DoGetQuestRewards());
	}

	/// <summary>
	/// Pays out every queued quest in order: victory animation, toast, sound, a one-second wait,
	/// then the fame loot handed over by the callout host, which is awaited before the next quest.
	/// ActionComplete is raised only once the queue is empty.
	/// </summary>
	IEnumerator DoGetQuestRewards() {
		//Let everything settle.
		//If we don't yield here I get an exception when the calloutHost tries to hide.
		yield return null;

		while (_pendingCompletedQuests.Count > 0) {
			var quest = _pendingCompletedQuests.Dequeue();
			_player.PlayVictory();
			_toaster.Show(I2.Loc.ScriptLocalization.Get("Quest Complete!"), quest.GetName(), LootFactory.GetIcon(StatBonusType.Fame), quest.CurrentFameReward.ToString(), true);
			SoundEffectsController.Play(SoundType.FameBig);
			yield return new WaitForSeconds(1f);
			yield return _calloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Fame, quest.CurrentFameReward));
		}

		if (ActionComplete != null) {
			ActionComplete(this);
		}
	}

	public void Reset() {
		for (var i = 0; i < _quests.Count; i++) {
			// Quests flagged OneTimeOnly keep their state across resets.
			if (!_quests[i].OneTimeOnly) {
				_quests[i].Reset();
			}
		}
	}

	public void Clear() {
		for (var i = 0; i < _quests.Count; i++) {
			// Handlers are removed so quests dropped from the list no longer change the count or
			// queue rewards.
			_quests[i].DiscoveredChanged -= OnQuestDiscoveredChanged;
			_quests[i].CompleteChanged -= OnQuestCompleteChanged;
			_quests[i].NewInfoChanged -= OnQuestNewInfoChanged;
		}
		_quests.Clear();
		_pendingCompletedQuests.Clear();
		NewInfoCount = 0;
		_questWorldAreaIndices.Clear();
		QuestsWindow.Clear();
	}

	public void SaveObjects(BinaryWriter writer) {
		// The count is a single byte, so it holds at most 255 quests. Each entry is the factory
		// data followed by the window area index, which is -1 when none was recorded.
		writer.Write((byte) _quests.Count);
		for (int i = 0; i < _quests.Count; i++) {
			//Since world areas aren't unique from one game to the next, I can't just save the index from when I save the quest objects.
			//I have to store the worldAreaIndex somewhere and pass it back to the quest when I load it, so I'm just going to save it here and write a thing.
			QuestFactory.Save(_quests[i], writer);

			sbyte index = -1;
			if (_questWorldAreaIndices.ContainsKey(_quests[i])) {
				index = _questWorldAreaIndices[_quests[i]];
			}
			writer.Write(index);
		}
	}

	public void LoadObjects(BinaryReader reader) {
		var count = reader.ReadByte();
		for (int i = 0; i < count; i++) {
			var quest = QuestFactory.Load(reader);
			WorldArea worldArea = null;
			var index = reader.ReadSByte();
			// A negative index means the quest had no window area. Otherwise the same area is
			// passed back, so AddQuest lists the quest there again.
			if (index >= 0) {
				worldArea = GameManager.Instance.World.WorldAreas[index];
			}
			AddQuest(quest, worldArea);
		}
	}

	public void SaveConnections(BinaryWriter writer) {
		// Connections are written in list order, and LoadConnections relies on LoadObjects having
		// rebuilt the list in that same order.
		for (int i = 0; i < _quests.Count; i++) {
			_quests[i].SaveConnections(writer);
		}
	}

	public void LoadConnections(BinaryReader reader) {
		for (var i = 0; i < _quests.Count; i++) {
			_quests[i].LoadConnections(reader);
		}
	}

	public byte GetQuestIndex(Quest quest) {
		// IndexOf gives -1 for a quest not in the list, and the byte cast turns that into 255.
		// GetQuestAt returns null for that index while fewer than 256 quests are held.
		return (byte) _quests.IndexOf(quest);
	}

	public Quest GetQuestAt(int index) {
		Quest quest = null;
		if (index >= 0 && index < _quests.Count) {
			quest = _quests[index];
		}
		return quest;
	}
}
