/*
 * Implements a shop button that offers one kind of node for purchase. Assigning NodeType pulls the
 * icon, price, required generation and tooltip text from NodeFactory. The UnlockGeneration setter
 * then shows either the lock badge or the price badge. OnClicked checks the lock, then the
 * player's money, and only then creates the node, charges for it, places it at the player's
 * coordinates and raises NodeBuilt. Awake caches the child widgets, so it must run before NodeType
 * is first assigned.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuildButton : MonoBehaviour {
	public NodeType NodeType {
		get {
			return _nodeType;
		}
		set {
			_nodeType = value;
			// BuildLocation uses the serialized ConstructionSprite rather than an icon from
			// NodeFactory.
			if (_nodeType != NodeType.BuildLocation) {
				_nodeIcon.sprite = NodeFactory.GetIcon(_nodeType);
			}
			else {
				_nodeIcon.sprite = ConstructionSprite;
			}
			// These setters also refresh the badge texts and visibility, so assigning NodeType
			// redraws the whole button.
			Price = NodeFactory.GetPrice(_nodeType);
			UnlockGeneration = NodeFactory.GetRequiredGeneration(_nodeType);
			if (!GameControl.IsMobile) {
				_tooltip.Text = NodeFactory.GetName(_nodeType) + "\n" + NodeFactory.GetDescription(_nodeType);
			}
		}
	}

	public bool IsLocked {
		// For example, a required generation of 3 in generation 2 is locked, while equal values
		// are unlocked.
		get { return UnlockGeneration > GameManager.Instance.CurrentGeneration; }
	}

	private int UnlockGeneration {
		get {
			return _unlockGeneration;
		}
		set {
			_unlockGeneration = value;
			_lockText.text = value.ToString();
			// IsLocked reads the value stored just above, so the assignment must come first;
			// exactly one of the two badges is shown.
			_lockGameObject.gameObject.SetActive(IsLocked);
			_priceGameObject.gameObject.SetActive(!IsLocked);
		}
	}

	private int Price {
		get {
			return _price;
		}
		set {
			_price = value;
			_priceText.text = value.ToString();
		}
	}

	public Sprite ConstructionSprite;

	private Image _nodeIcon;

	private GameObject _lockGameObject;
	private Sprite _lockSprite;
	private Text _lockText;
	private Scaler _lockScaler;

	private GameObject _priceGameObject;
	private Sprite _priceSprite;
	private Text _priceText;
	private Scaler _priceScaler;

	private Tooltip _tooltip;

	private NodeType _nodeType;
	private int _unlockGeneration = 1;
	private int _price;

	/// <summary>
	/// Called with this button only after a node has been paid for and placed.
	/// </summary>
	public Action<BuildButton> NodeBuilt;

	void Awake() {
		// Children are found by name, so renaming "NodeIcon", "LockImage" or "PriceImage" in the
		// prefab breaks these lookups.
		_nodeIcon = transform.Find("NodeIcon").GetComponent<Image>();

		_lockGameObject = transform.Find("LockImage").gameObject;
		_lockSprite = _lockGameObject.GetComponent<Image>().sprite;
		_lockText = _lockGameObject.GetComponentInChildren<Text>();
		_lockScaler = _lockGameObject.GetComponent<Scaler>();

		_priceGameObject = transform.Find("PriceImage").gameObject;
		_priceSprite = _priceGameObject.GetComponent<Image>().sprite;
		_priceText = _priceGameObject.GetComponentInChildren<Text>();
		_priceScaler = _priceGameObject.GetComponent<Scaler>();

		_tooltip = GetComponent<Tooltip>();
	}

	public void OnClicked() {
		var player = GameManager.Instance.Player;
		if (IsLocked) {
			_lockScaler.Pulse();
			GameManager.Instance.Toaster.Show(ScriptLocalization.Get("Town Improvement Locked"), 
				string.Format(ScriptLocalization.Get("Town Improvement Locked Message"), UnlockGeneration), _lockSprite, _lockText.text);
		}
		else {
			_priceScaler.Pulse();
			if (player.Money >= Price) {
				// A build location plays the destroy sound followed by the build sound further
				// down.
				if (_nodeType == NodeType.BuildLocation) {
					SoundEffectsController.Play(SoundType.DestroyBuilding);
				}
				var newNode = NodeFactory.CreateNode(NodeType);
				// Money is only deducted once CreateNode returns a node, so a failed creation
				// costs nothing.
				if (newNode != null) {
					player.Money -= Price;
					player.HostWorldArea.PlaceNode(newNode, player.WorldAreaCoords);
					newNode.Scaler.Pulse();
					GameManager.Instance.Sidebar.TargetNode = newNode;
					SoundEffectsController.Play(SoundType.Build);
					if (NodeBuilt != null) {
						NodeBuilt(this);
					}
				}
			}
			else {
				GameManager.Instance.Toaster.Show(ScriptLocalization.Get("Not Enough Money"), string.Format(ScriptLocalization.Get("Not Enough Money Message"), player.Money, Price), _priceSprite, _priceText.text);
			}
		}
	}
}
