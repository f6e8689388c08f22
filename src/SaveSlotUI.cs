/*
 * Drives one save-slot panel on the main menu. Refresh asks SaveLoadManager whether this slot has
 * a file, then either fills in the name, lifespan, fame, generation and character rig from the
 * saved info, or shows a greyed empty slot. OnPlayClicked first stores SlotIndex in GameControl,
 * then loads the game, opens the game-over stats, or asks via MessageBox whether to start a new
 * game or the tutorial. Deleting goes through a confirmation box and then calls Refresh again.
 */
using UnityEngine;
using UnityEngine.UI;


	public class SaveSlotUI : MonoBehaviour
	{
		public int SlotIndex;
		public GameObject StatIcons;
		public GameObject DeleteButton;
		public GameObject Title;

		public GameObject RandomizeButton;
		public GameObject PlayButton;
		public GameObject TimelineButton;
		public GameObject Character;
		public GameObject NameInputField;
		public GameObject GenerationsText;

		private Text _nameText;
		private Text _lifespanText;
		private Text _fameText;
		private CharacterRig _characterRig;
		private Text _generationText;
		private Text _playButtonText;
		private Color NameTextColor;

		Color EmptyFileColor = new Color(0.82f, 0.82f, 0.82f, 1.0f);

		private MainMenu _mainMenu;
		/// <summary>
		/// Set true by Refresh when the save has no remaining life; OnPlayClicked reads it to show
		/// stats instead of loading.
		/// </summary>
		private bool _gameOver;

		void Awake()
		{
			// Title's first child must carry the name Text; its starting colour is kept so a
			// filled slot can restore it after the empty-slot grey.
			_nameText = Title.transform.GetChild(0).GetComponent<Text>();
			NameTextColor = _nameText.color;
			
			// StatIcons' first child holds the lifespan text and its second the fame text.
			_lifespanText = StatIcons.transform.GetChild(0).GetComponentInChildren<Text>();
			_fameText = StatIcons.transform.GetChild(1).GetComponentInChildren<Text>();
			_characterRig = Character.GetComponentInChildren<CharacterRig>();
			_generationText = GenerationsText.GetComponent<Text>();
			_playButtonText = PlayButton.GetComponentInChildren<Text>();

			_mainMenu = FindObjectOfType<MainMenu>();
		}

		void Start()
		{
			Refresh();
		}

		public void Refresh()
		{
			// Visibility is reset on every call, so the name input, timeline and randomize widgets
			// are always hidden after a refresh.
			bool saveFileExists = SaveLoadManager.SaveFileExists(SlotIndex);

			StatIcons.SetActive (saveFileExists);
			DeleteButton.SetActive (saveFileExists);
			Title.SetActive (true);
			GenerationsText.SetActive(saveFileExists);
			NameInputField.SetActive (false);
			TimelineButton.SetActive (false);
			RandomizeButton.SetActive (false);

			if (saveFileExists) {
				GameSaveInfo saveInfo = SaveLoadManager.LoadGameSaveInfo (SlotIndex); 

				// Staight forward name assignment
				_nameText.text = saveInfo.Name;
				_nameText.color = NameTextColor;
				
				_lifespanText.text = saveInfo.RemainingLife.ToString ();
				_fameText.text = saveInfo.Fame.ToString ();

				_characterRig.SetParts (saveInfo.PlayerRigIndices, saveInfo.PlayerRigColors);



				// For example, a save with RemainingLife 0 gets the grey background, the "Game
				// Over" label and a "Stats" button.
				if(saveInfo.RemainingLife > 0)
				{
					GetComponent<Image>().color = Color.white;
					_generationText.text = string.Format(I2.Loc.ScriptLocalization.Get("Generation {0}"), saveInfo.CurrentGeneration);
				}
				else
				{
					GetComponent<Image>().color = EmptyFileColor;
					_generationText.text = I2.Loc.ScriptLocalization.Get("Game Over");

				}



				if(saveInfo.RemainingLife > 0)
				{
					_playButtonText.text = I2.Loc.ScriptLocalization.Get("Load");
				}
				else
				{
					_gameOver = true;
					_playButtonText.text = I2.Loc.ScriptLocalization.Get("Stats");
				}
			}
			else
			{
				GetComponent<Image>().color = EmptyFileColor;
				Character.GetComponentInChildren<CharacterRig>().BlackOut();
				_playButtonText.text = I2.Loc.ScriptLocalization.Get("Play");

				_nameText.text = I2.Loc.ScriptLocalization.Get("Empty Slot");
				_nameText.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
			}
		}

		public void OnPlayClicked()
		{
			// Stored before branching, so whichever scene or menu follows knows which slot is in
			// use.
			GameControl.Instance.SaveSlotIndex = SlotIndex;

			if(SaveLoadManager.SaveFileExists(SlotIndex))
			{
				if(!_gameOver)
					_mainMenu.LoadGameScene();
				else
					_mainMenu.SwitchToMenuState(MainMenu.MenuState.GameOver);
			}
			else
			{
				string [] options = new string[] {I2.Loc.ScriptLocalization.Get("Cancel"), I2.Loc.ScriptLocalization.Get("New Game"), I2.Loc.ScriptLocalization.Get("Tutorial")};
				
				MessageBox.Show(I2.Loc.ScriptLocalization.Get("Play Tutorial?"), I2.Loc.ScriptLocalization.Get("Play Tutorial? Message"), MessageBox_TutorialOptionSelected, null, options);
			}

		}

		/// <summary>
		/// The index follows the order of the options array built in OnPlayClicked: 0 Cancel, 1 New
		/// Game, 2 Tutorial.
		/// </summary>
		private void MessageBox_TutorialOptionSelected(int index)
		{
			switch (index) 
			{
				case 0:		// Cancel, do nothing
					break;
					
			case 1:		// Create fresh game
				_mainMenu.LoadGameScene ();
				break;
				
			case 2:		// Create new game and start tutorial
				// The flag is set before the scene load so the new game starts in tutorial mode.
				GameControl.Instance.Tutorial = true;
				_mainMenu.LoadGameScene ();

				break;
			}

		}

		public void OnDeleteSlotClicked()
		{
			MessageBox.Show(I2.Loc.ScriptLocalization.Get("Delete Save Game"), I2.Loc.ScriptLocalization.Get("Permanently erase this saved game data?"), DeletePromptOptionSelected, null, new string[] {I2.Loc.ScriptLocalization.Get("Cancel"), I2.Loc.ScriptLocalization.Get("Delete")});
		}

		private void DeletePromptOptionSelected(int index)
		{
			// Index 1 is "Delete" in the prompt's options; Cancel or any other index leaves the
			// file alone. Refresh then switches the panel to the empty-slot look.
			if(index == 1)		// Delete selected
			{
				SaveLoadManager.DeleteSaveFile (SlotIndex);
				Refresh ();
			}
		}

	}
