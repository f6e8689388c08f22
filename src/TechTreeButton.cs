/*
 * One entry on the blueprint page, tied to a town-improvement prefab. Awake can register the
 * button as the window's default left-tab button and finds the shared info-panel widgets by name.
 * A button without a prefab is made invisible and inert. Otherwise its portrait shows the prefab
 * sprite or LockedSprite, depending on whether the current generation has reached
 * RequiredGeneration. OnSelect writes this entry's name, price, description and lifespan into the
 * shared panel, or a locked message instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class TechTreeButton : MonoBehaviour
{
	public GameObject NodePrefab;

	TownImprovement _townImprovementScript;
	Image _buttonTechPortrait;
	GameObject InfoUI;
	Text _nameText;
	Text _descriptionText;
	Text _lifespanText;

	Image _infoPortraitImage;

	public bool _isDefaultButton;
	public Sprite LockedSprite;

	void Awake()
	{
		// The first default button to wake claims the static slot, and later ones are ignored.
		if (_isDefaultButton && TechTreeWindow.LeftTabDefault == null) {
			TechTreeWindow.LeftTabDefault = this.gameObject.GetComponent<Button> ();
		}


		// Index 1 takes the first child Image, because GetComponentsInChildren lists the Image on
		// this object itself first.
		_buttonTechPortrait = this.gameObject.GetComponentsInChildren<Image> ()[1];
		_nameText = GameObject.Find ("BlueprintsNameText").GetComponent<Text> ();
		_descriptionText = GameObject.Find ("BlueprintsDescriptionText").GetComponent<Text> ();
		_infoPortraitImage = GameObject.Find ("BlueprintsPreviewImage").GetComponent<Image> ();
		_lifespanText = GameObject.Find ("BlueprintsLifespanText").GetComponent<Text> ();



		if (NodePrefab != null) {
			_townImprovementScript = NodePrefab.GetComponent<TownImprovement>();
			RefreshButtonAppearance();

		} else {
			this.GetComponent<Button>().interactable = false;
			this.GetComponent<Button>().enabled = false;
			this.GetComponent<Image>().color = Color.clear;
			_buttonTechPortrait.enabled = false;
		}


	}

	public void RefreshButtonAppearance() {
		if (_townImprovementScript != null) {
			// The entry is unlocked once RequiredGeneration is at most the current generation. For
			// example, required 3 at generation 3 shows the real sprite.
			if (_townImprovementScript.RequiredGeneration <= GameManager.Instance.CurrentGeneration)
				_buttonTechPortrait.sprite = NodePrefab.GetComponent<SpriteRenderer> ().sprite;
			else
				_buttonTechPortrait.sprite = LockedSprite;
		}

	}

	/// <summary>
	/// Always returns the real sprite, even while the entry is locked.
	/// </summary>
	public Sprite GetTechSprite() {
		return NodePrefab.GetComponent<SpriteRenderer> ().sprite;
	}

	public void OnSelect()
	{
		if (NodePrefab != null) {
			PopulateInfoUI ();
		}
	
	}

	void PopulateInfoUI()
	{
		if (_townImprovementScript) {
			if (_townImprovementScript.RequiredGeneration > GameManager.Instance.CurrentGeneration) {

				_nameText.text = NodePrefab.GetComponent<Node> ().GetTypeName() + " | <color=#733110FF>" + I2.Loc.ScriptLocalization.Get("Town Improvement Locked") + "</color>";
				// The localized message receives RequiredGeneration as its first format argument.
				_descriptionText.text = string.Empty + string.Format(I2.Loc.ScriptLocalization.Get("Town Improvement Locked Message"), _townImprovementScript.RequiredGeneration);
				_infoPortraitImage.sprite = LockedSprite;
				_lifespanText.text = "?";
			}
			else {
				_nameText.text = NodePrefab.GetComponent<Node> ().GetTypeName () + " | <color=yellow>" + _townImprovementScript.Price + " " + I2.Loc.ScriptLocalization.Get("Gold") + "</color>";
				_descriptionText.text = string.Empty + NodePrefab.GetComponent<Node> ().GetDescription();
				// Reuses the portrait that RefreshButtonAppearance already set to the real sprite.
				_infoPortraitImage.sprite = _buttonTechPortrait.sprite;
				_lifespanText.text = string.Empty + NodePrefab.GetComponent<LifespanTracker>().InitialLifeSpan;
			}

		}
	}	
}
