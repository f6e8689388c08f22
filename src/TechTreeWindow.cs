/*
 * A two-page book window wrapped in a SlidingPanel, with tab buttons to switch pages. OpenWindow
 * toggles the panel and shows the requested page. Showing the left page refreshes every blueprint
 * button and writes a discovered/total count into the title. Each page then clicks its static
 * default button, so the info panel starts filled. ReportNewTechnologies shows a toast for each
 * blueprint whose RequiredGeneration equals the current generation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TechTreeWindow : MonoBehaviour
{
  public SlidingPanel SlidingPanel { get; private set; }

  Text _titleText;
  public GameObject _leftPageContent;
  public GameObject _rightPageContent;
  public GameObject _leftTab;
  public GameObject _rightTab;
  public static Button LeftTabDefault;
  public static Button RightTabDefault;
	Text _questDescriptionText;
  private int _currentPageIndex = -1;
  /// <summary>
  /// The setter only stores the value and has no other effect.
  /// </summary>
  public int CurrentPageIndex
  {
	  get
	  {
		  return _currentPageIndex;
	  }
	  set
	  {
		  if (_currentPageIndex != value)
		  {
			  _currentPageIndex = value;
		  }
	  }
  }


	private Text _blueprintsTitleText;

  void Awake()
  {
	  SlidingPanel = GetComponent<SlidingPanel>();
	  CurrentPageIndex = 0;
	  _leftTab.GetComponent<Image> ().color = Color.white;
	  _rightTab.GetComponent<Image> ().color = Color.gray;

	  _blueprintsTitleText = GameObject.Find ("TownBlueprintsTitleText").GetComponent<Text> ();
  }

  /// <summary>
  /// Because ToggleOpen is used, calling this while the window is open slides it closed while still
  /// switching the page. Indices other than 0 and 1 are stored but show no page.
  /// </summary>
  public void OpenWindow(int pageIndex)
  {
	 SlidingPanel.ToggleOpen ();
	 this.gameObject.SetActive(true);
		    CurrentPageIndex = pageIndex;
				if (pageIndex == 0) {
					OnLeftTabClicked ();  
				} else if (pageIndex == 1) {
					OnRightTabClicked ();
				}

  }

  /// <summary>
  /// Closes with animation and resets the page index to 0.
  /// </summary>
  public void CloseWindow()
  {
  	SlidingPanel.Open = false;
  	CurrentPageIndex = 0;
  }

  public  void OnLeftTabClicked() {

	  CurrentPageIndex = 0;

	  _leftPageContent.SetActive(true);
	  _rightPageContent.SetActive(false);

	  _leftTab.GetComponent<Image> ().color = Color.white;
	  _rightTab.GetComponent<Image> ().color = Color.gray;
	  _leftTab.transform.localScale = new Vector3 (1f, 1f, 1f);
	  _rightTab.transform.localScale = new Vector3 (0.95f, 0.95f, 1f);
		// The left page is already active here, so all of its buttons are found. Only buttons with
		// a prefab are counted. For example, 12 prefabs with 5 unlocked pass 5 and 12 as format
		// arguments 0 and 1.
		TechTreeButton[] techButtons = _leftPageContent.GetComponentsInChildren<TechTreeButton>();
		int townImprovementsDiscovered = 0;
		int totalTownImprovements = 0;

		if (techButtons.Length > 0) {
			for (int i = 0; i < techButtons.Length; i ++) {
				techButtons [i].RefreshButtonAppearance ();
				if (techButtons [i].NodePrefab != null) {
					totalTownImprovements++;
					if (techButtons [i].NodePrefab.GetComponent<TownImprovement>().RequiredGeneration <= GameManager.Instance.CurrentGeneration)
						townImprovementsDiscovered++;
				}
			}
		}
		_blueprintsTitleText.text = string.Format(I2.Loc.ScriptLocalization.Get("Town Blueprints  0  of  1  Discovered"), townImprovementsDiscovered, totalTownImprovements);


	  // Invoking the default button's onClick fills the info panel. The sound plays only when a
	  // default exists.
	  if (LeftTabDefault != null) {
		  SoundEffectsController.Play (SoundType.Book);
		 LeftTabDefault.onClick.Invoke();
	  }
  }

	public void ReportNewTechnologies () {

		// Passing true includes inactive buttons, so this works while the left page is hidden.
		TechTreeButton[] techButtons = _leftPageContent.GetComponentsInChildren<TechTreeButton>(true);

		// Toasts are raised only for generations 2 through 10, and only for entries whose
		// RequiredGeneration exactly matches the current generation.
		if (techButtons.Length > 0 && GameManager.Instance.CurrentGeneration > 1 && GameManager.Instance.CurrentGeneration < 11) {
			for (int i = 0; i < techButtons.Length; i ++) {
				if (techButtons [i].NodePrefab != null && techButtons [i].NodePrefab.GetComponent<TownImprovement>().RequiredGeneration == GameManager.Instance.CurrentGeneration) {

					Toaster.ToastInfo discoveredTechToast = GameManager.Instance.Toaster.CreateToastInfo(techButtons [i].NodePrefab.GetComponent<Node> ().GetTypeName(), string.Format(I2.Loc.ScriptLocalization.Get("SpecialEvent Tech Discovered Message"), techButtons [i].NodePrefab.GetComponent<Node> ().GetTypeName()), techButtons [i].GetTechSprite (), string.Empty, false); 
					GameManager.Instance.Toaster.Show (discoveredTechToast);
				}
			}
		}
	}

  /// <summary>
  /// Mirrors the left-tab handler without refreshing any buttons or counts.
  /// </summary>
  public  void OnRightTabClicked() {
		CurrentPageIndex = 1;
	  _leftPageContent.SetActive(false);
	  _rightPageContent.SetActive(true);

	  _leftTab.GetComponent<Image> ().color = Color.gray;
	  _rightTab.GetComponent<Image> ().color = Color.white;
	  _rightTab.transform.localScale = new Vector3 (1f, 1f, 1f);
	  _leftTab.transform.localScale = new Vector3 (0.95f, 0.95f, 1f);

	  if (RightTabDefault != null) {
		  SoundEffectsController.Play (SoundType.Book);
		 RightTabDefault.onClick.Invoke();
	  }
  }
}
