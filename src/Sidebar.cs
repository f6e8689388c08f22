/*
 * Drives an inspection sidebar for the node the player is looking at. Setting TargetNode rebuilds
 * one tab for each non-player character on that node, shows or hides a node tab and a highlight
 * effect, and then picks a default tab. Selecting a tab swaps between the character view and the
 * node view and pulses the matching preview panel. Awake also sorts the LootCalloutTarget children
 * by type, so GetLootTarget and GetStatBonusTarget can return where loot callouts go. Initialize
 * must run before Refresh, because Refresh and RefreshSelectedTab read the player tab's
 * TargetCharacter.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sidebar : MonoBehaviour {
	public GameObject InspectionEffect;
	public GameObject EnemyInspectionTabPrefab;

	public event System.Action<Node> TargetNodeChanged;
	/// <summary>
	/// The setter first updates NodeView and then calls Refresh. Refresh swaps a null value for the
	/// player's host node, so listeners receive that replacement node and never null.
	/// </summary>
	public Node TargetNode {
		get { return _targetNode; }
		set {
			_targetNode = value;
			NodeView.SelectedNode = _targetNode;
			Refresh ();
			if (TargetNodeChanged != null) TargetNodeChanged (_targetNode);
		}
	} Node _targetNode;

	/// <summary>
	/// Assigning null falls back to the player tab, so SelectedTab is never null after a set.
	/// Assigning the tab that is already selected skips the deselect and the pulse, but it still
	/// re-targets the views below.
	/// </summary>
	public InspectionTab SelectedTab {
		get { return _selectedTab; }
		set {
			bool tabChanged = true;
			if (_selectedTab != value){
				if (_selectedTab != null) _selectedTab.Selected = false;
				_selectedTab = value;
				if (_selectedTab == null) _selectedTab = _playerInspectionTab;
				_selectedTab.Selected = true;
			} else {
				tabChanged = false;
			}

			if (SelectedTab is NodeInspectionTab) {
				CharacterView.gameObject.SetActive (false);
				NodeView.gameObject.SetActive (true);

				NodeInspectionTab tab = SelectedTab as NodeInspectionTab;
				NodeView.SelectedNode = tab.TargetNode;
				if (tabChanged == true){
					_circleBackPanelNode.GetComponent<Scaler>().Pulse();
				}
			} else {
				CharacterView.gameObject.SetActive (true);
				NodeView.gameObject.SetActive (false);
				// Any tab that is not a NodeInspectionTab is handled as a CharacterInspectionTab.
				CharacterInspectionTab tab = SelectedTab as CharacterInspectionTab;
				if (tabChanged == true){
					_circleBackPanelCharacter.GetComponent<Scaler>().Pulse();
				}
				CharacterView.SelectedCharacter = tab.TargetCharacter;
				// The items-on-ground list shows only while the player is inspected. Any other
				// character clears it.
				if (CharacterView.SelectedCharacter is Player) {
					_itemsOnGround.TargetNode = CharacterView.SelectedCharacter.HostNode;
				} else {
					_itemsOnGround.TargetNode = null;
				}
			}
		}
	} InspectionTab _selectedTab;

	public SlidingPanel SlidingPanel { get; private set; }
	public CharacterView CharacterView { get; private set; }
	public NodeView NodeView { get; private set; }

	private NodeInspectionTab _nodeInspectionTab;
	private CharacterInspectionTab _playerInspectionTab;
	private List<CharacterInspectionTab> _enemyInspectionTabs;
	private LootCalloutTarget _lifespanTransform;
	private LootCalloutTarget _strengthTransform;
	private LootCalloutTarget _damageTransform;
	private LootCalloutTarget _moneyTransform;
	private LootCalloutTarget[] _traitTransforms = new LootCalloutTarget[2];
	private LootCalloutTarget[] _itemTransforms = new LootCalloutTarget[2];
	private Transform _tabsPanel;
	private GameObject _circleBackPanelCharacter;
	private GameObject _circleBackPanelNode;
	private ItemsOnNodeView _itemsOnGround;

	/// <summary>
	/// Awake relies on fixed child names and a fixed tab order: tab 0 is the player tab and tab 1
	/// is the node tab. Enemy tabs are appended after these two at runtime.
	/// </summary>
	private void Awake() {
		SlidingPanel = GetComponent<SlidingPanel>();
		Transform infoPanelTransform = transform.Find ("Info Panel");
		CharacterView = infoPanelTransform.GetComponentInChildren<CharacterView>();
		NodeView = infoPanelTransform.GetComponentInChildren<NodeView>();

		_tabsPanel = transform.Find("Tabs Panel");
		_circleBackPanelCharacter = GameObject.Find ("CharacterImage");
		_circleBackPanelNode = GameObject.Find ("NodePreview");

		_itemsOnGround = GetComponentInChildren<ItemsOnNodeView>();

		_playerInspectionTab = _tabsPanel.GetChild(0).GetComponent<CharacterInspectionTab>();
		_playerInspectionTab.Clicked += OnTabClicked;
		_playerInspectionTab.TabTargetDestroyed += OnTabTargetDestroyed;

		_nodeInspectionTab = _tabsPanel.GetChild(1).GetComponent<NodeInspectionTab>();
		_nodeInspectionTab.Clicked += OnTabClicked;
		_nodeInspectionTab.TabTargetDestroyed += OnTabTargetDestroyed;

		_enemyInspectionTabs = new List<CharacterInspectionTab>();
		// Item and Trait targets each fill two slots in the order GetComponentsInChildren finds
		// them, and a third one would overwrite slot 1. For the single-slot types, the last target
		// found wins.
		LootCalloutTarget[] targets = CharacterView.GetComponentsInChildren<LootCalloutTarget>();
		for (int i = 0; i < targets.Length; i++) {
			switch (targets[i].type) {
			case TargetType.Money:
				_moneyTransform = targets[i];
				break;
			case TargetType.Item:
				if (_itemTransforms[0] == null) {
					_itemTransforms[0] = targets[i];
				} else {
					_itemTransforms[1] = targets[i];
				}
				break;
			case TargetType.Lifespan:
				_lifespanTransform = targets[i];
				break;
			case TargetType.Strength:
				_strengthTransform = targets[i];
				break;
			case TargetType.Damage:
				_damageTransform = targets[i];
				break;
			case TargetType.Trait:
				if (_traitTransforms[0] == null) {
					_traitTransforms[0] = targets[i];
				} else {
					_traitTransforms[1] = targets[i];
				}
				break;
			default: break;
			}
		}
		// The object found by name replaces any inspector value. It stays hidden until Refresh
		// places it.
		InspectionEffect = GameObject.Find ("InspectionEffect");
		InspectionEffect.SetActive (false);
	}

	public void Initialize() {
		_playerInspectionTab.TargetCharacter = GameManager.Instance.Player;
	}
	/// <summary>
	/// A null target falls back to the player's node before anything reads it.
	/// </summary>
	public void Refresh() {
		if (_targetNode == null) {
			 _targetNode = GameManager.Instance.Player.HostNode;
		}

		if (InspectionEffect != null) {
			// Because && binds tighter than ||, the effect is hidden when the target is the
			// player's node. It is also hidden when the node has no visible type (NodeType.None or
			// a disabled renderer) and holds no characters.
			if (_targetNode == _playerInspectionTab.TargetCharacter.HostNode || 
				(_targetNode.type == NodeType.None || _targetNode.Renderer.enabled == false ) && 
				_targetNode.Characters.Count == 0){

				InspectionEffect.SetActive (false);
			} else {
				InspectionEffect.transform.position = _targetNode.transform.position;
				InspectionEffect.SetActive (true);

			}
		}

		// Tabs are counted apart from the characters, since the player may stand anywhere in the list.
		int tabIndex = 0;
		// Existing enemy tabs are reused in order, and extra ones are instantiated and wired to
		// the same handlers as the fixed tabs.
		for (int i = 0; i < _targetNode.Characters.Count; i++) {
			if (_targetNode.Characters[i] is Player) continue;
			CharacterInspectionTab tab = null;
			if (tabIndex < _enemyInspectionTabs.Count) {
				tab = _enemyInspectionTabs[tabIndex];
			} else {
				tab = Instantiate(EnemyInspectionTabPrefab).GetComponent<CharacterInspectionTab>();
				tab.transform.SetParent(_tabsPanel, false);
				tab.Clicked += OnTabClicked;
				tab.TabTargetDestroyed += OnTabTargetDestroyed;
				_enemyInspectionTabs.Add(tab);
			}

			tab.TargetCharacter = _targetNode.Characters[i];
			tabIndex++;
		}

		// The tab count excludes the player only when the target is the player's host node. For
		// example, the player plus two enemies gives 3 - 1 = 2, so tabs from index 2 onward are
		// destroyed and removed.
		int numEnemies = _targetNode.Characters.Count;
		if (_targetNode == GameManager.Instance.Player.HostNode) numEnemies--;
		// The guard skips trimming when the count would be negative. The truthiness check skips
		// tabs whose objects are already destroyed.
		if (numEnemies >= 0) {
			for (int i = numEnemies; i < _enemyInspectionTabs.Count; i++) {
				if (_enemyInspectionTabs[i]) {
					Destroy(_enemyInspectionTabs[i].gameObject);
				}
			}
			_enemyInspectionTabs.RemoveRange(numEnemies, _enemyInspectionTabs.Count - numEnemies);
		}

		// The node tab appears only for nodes that have a type and are rendered, the same test
		// RefreshSelectedTab uses.
		if (_targetNode.type != NodeType.None && _targetNode.Renderer.enabled) {
			_nodeInspectionTab.gameObject.SetActive(true);
			_nodeInspectionTab.TargetNode = _targetNode;
			NodeView.Refresh();
		} else {
			_nodeInspectionTab.gameObject.SetActive(false);
		}
		// The selection is always reset here, so any Refresh replaces the tab the user had chosen.
		RefreshSelectedTab();

	}

	/// <summary>
	/// After selecting the tab, the camera is aimed at that tab's node or character whenever the
	/// target still exists.
	/// </summary>
	public void OnTabClicked(InspectionTab tab) {
		SelectedTab = tab;
		if (SelectedTab != null) {
			if (SelectedTab is NodeInspectionTab) {
				NodeInspectionTab nodeTab = SelectedTab as NodeInspectionTab;
				if (nodeTab.TargetNode != null) {
					GameManager.Instance.CameraController.TargetPosition = nodeTab.TargetNode.transform.position;
				}
			} else {
				CharacterInspectionTab characterTab = SelectedTab as CharacterInspectionTab;
				if (characterTab.TargetCharacter != null) {
					GameManager.Instance.CameraController.TargetPosition = characterTab.TargetCharacter.transform.position;
				}
			}
		}
	}
	/// <summary>
	/// When a tab's target is destroyed, the whole tab set is rebuilt for the current node.
	/// </summary>
	private void OnTabTargetDestroyed(InspectionTab tab) {
		Refresh();
	}
	public void RefreshItemsOnGround() {
		_itemsOnGround.Refresh();
	}

	/// <summary>
	/// Priority: the player tab on the player's own node, then the first enemy tab, then the node
	/// tab if the node is visible, and otherwise the player tab.
	/// </summary>
	private void RefreshSelectedTab() {
		InspectionTab tab = null;
		if (_targetNode == _playerInspectionTab.TargetCharacter.HostNode) {
			tab = _playerInspectionTab;
		} else if (_enemyInspectionTabs.Count > 0) {
			tab = _enemyInspectionTabs[0];
		} else if (_targetNode.type != NodeType.None && _targetNode.Renderer.enabled) {
			tab = _nodeInspectionTab;
		} else {
			tab = _playerInspectionTab;
		}
		SelectedTab = tab;
	}

	/// <summary>
	/// Fame points at the FamePanel outside the sidebar. None and any type not listed (for example
	/// Armor) return null.
	/// </summary>
	public LootCalloutTarget GetStatBonusTarget(StatBonusType statBonusType) {
		LootCalloutTarget toReturn = null;
		switch (statBonusType) {
		case StatBonusType.Money:
			toReturn = _moneyTransform;
			break;
		case StatBonusType.Lifespan:
			toReturn = _lifespanTransform;
			break;
		case StatBonusType.Strength:
			toReturn = _strengthTransform;
			break;
		case StatBonusType.Damage:
			toReturn = _damageTransform;
			break;
		case StatBonusType.Fame:
			toReturn = GameManager.Instance.FamePanel.CalloutTarget;
			break;
		case StatBonusType.None:
			break;
		}
		return toReturn;
	}

	/// <summary>
	/// For Equipment, the player's available slot index selects the trait or item target, and a
	/// negative index yields null. For example, a trait with index 1 maps to _traitTransforms[1].
	/// Loot that is neither Equipment nor StatBonus gets null.
	/// </summary>
	public LootCalloutTarget GetLootTarget(Loot loot) {
		LootCalloutTarget target = null;
		if (loot is Equipment) {
			Player p = GameManager.Instance.Player;
			int index = p.GetAvailableLootIndex(loot);
			if (index >= 0) {
				if ((loot as Equipment).IsTrait) {
					target = _traitTransforms[index];
				} else {
					target = _itemTransforms[index];
				}
			}
		} else if (loot is StatBonus) {
			StatBonus statBonus = (loot as StatBonus);
			target = GetStatBonusTarget(statBonus.Type);
		}
		return target;
	}

}
