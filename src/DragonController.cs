/*
 * Makes an AI character chase the player while the two share a world area and the player holds the
 * Idol or either bone. A speech bubble shows which item it wants. When chasing switches on, the
 * character queues itself as an action with GameManager. DoAction then runs a short cutscene: it
 * reveals the tile, zooms the camera in, plays effects and sound, puts the cloud and camera back,
 * and raises ActionComplete. Changes to the player's Item1 and Item2 properties re-run the chase
 * check.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class DragonController : CharacterControllerAI, IActionable
{
	#region IActionable
	public event Action<IActionable> ActionComplete;
	#endregion
	
	private bool _chasingPlayer;
	private Player _player;
	
	private bool _playerHasIdol;
	
	private GameObject _idolBubble;
	private GameObject _boneBubble;

	protected override void Awake ()
	{
		base.Awake();
		
		
		_player = GameManager.Instance.Player;
		_idolBubble = _character.Renderer.transform.parent.Find("Idol Bubble").gameObject;
		_idolBubble.SetActive(false);
		_boneBubble = _character.Renderer.transform.parent.Find("Bone Bubble").gameObject;
		_boneBubble.SetActive(false);
	}
	public override void Initialize ()
	{
		base.Initialize();
		_player.PropertyChanged += OnPlayerPropertyChanged;
	}
	private void OnPlayerPropertyChanged(string propertyName, object newValue)
	{
		if(propertyName == "Item1" || propertyName == "Item2")
		{
			RefreshChasingPlayer();
		}
	}
	private void RefreshChasingPlayer(bool triggerAction=true)
	{
		bool chasingPlayer = false;
		// A player in a different world area always counts as not chased. _playerHasIdol then
		// keeps its previous value.
		if(_player.HostWorldArea == _character.HostWorldArea)
		{
			_playerHasIdol = _player.HasEquipment(EquipmentType.Idol);
			chasingPlayer =  _playerHasIdol || _player.HasEquipment(EquipmentType.Bone1) || _player.HasEquipment(EquipmentType.Bone2);
		}
		// Only the switch from not chasing to chasing queues the cutscene. Calling this again
		// while already chasing queues nothing.
		if(_chasingPlayer != chasingPlayer)
		{
			_chasingPlayer = chasingPlayer;
			UseDestination = _chasingPlayer;
			if(_chasingPlayer && triggerAction)
			{
				GameManager.Instance.AddAction(this, 1);
			}
		}
		if(_chasingPlayer)
		{
			if(_playerHasIdol)
			{
				_idolBubble.SetActive(true);
				_boneBubble.SetActive(false);
			}else
			{
				_idolBubble.SetActive(false);
				_boneBubble.SetActive(true);
			}
		}else
		{
			_idolBubble.SetActive(false);
			_boneBubble.SetActive(false);
		}
		
		
	}
	void OnDestroy()
	{
		_player.PropertyChanged -= OnPlayerPropertyChanged;
	}
	#region CharacterControllerAI

	public override void RefreshPossibleMoves (bool mustMove = false, bool includeBorderPaths = true)
	{
		RefreshChasingPlayer();
		
		// While chasing, the destination becomes the player's coordinates and the base is told it
		// must move and may use border paths.
		if(_chasingPlayer && _player.HostWorldArea==this._character.HostWorldArea)
		{
			this.Destination = _player.WorldAreaCoords;
			base.RefreshPossibleMoves(true, true);
		}else
		{
			base.RefreshPossibleMoves(mustMove, includeBorderPaths);
		}
	}

	#endregion
	#region IActionable
	public bool HasAction ()
	{
		return false;
	}
	
	public void DoAction ()
	{
		this.gameObject.SetActive(true);

		StartCoroutine(ShowDragonWantsIdol());
	}
 	
	
	
	private IEnumerator ShowDragonWantsIdol()
	{
		CameraController cameraController = GameManager.Instance.CameraController;
		// The cloud state is recorded so the tile can be closed again after the cutscene if it was
		// closed before.
		bool cloudWasOpen = _character.HostWorldArea.Clouds.IsOpen(_character.WorldAreaCoords);
		_character.HostWorldArea.Open(_character.WorldAreaCoords);
		
		GameManager.Instance.ClosePanels();	
		// The current camera targets are pushed before they are overwritten, so PopState below
		// brings back the player's previous view.
		cameraController.PushState();
		cameraController.UseWorldOffset = false;
		cameraController.TargetPosition = _character.transform.position;
		cameraController.TargetSize = 2.3f;
		
		
		while(cameraController.Moving)
		{
			yield return null;
		}
		
		_character.HostNode.PlayEffect("FX/QuestDiscoveredFX", true, 1.5f);
		
		yield return new WaitForSeconds(.2f);
		if(_playerHasIdol)
		{
			_idolBubble.SetActive(true);
		}else
		{
			_boneBubble.SetActive(true);
		}
		
		_character.PlayAttack();
		SoundEffectsController.PlayBossSound(_character.BossClass);
		
		
		yield return new WaitForSeconds(2);
		
		if(!cloudWasOpen)
	 		_character.HostWorldArea.Clouds.SetOpen(_character.WorldAreaCoords, false);

		// Yielding the coroutine returned by PopState holds ActionComplete back until the camera
		// has finished returning.
		yield return cameraController.PopState();
		GameManager.Instance.RefreshGUI();
		if(ActionComplete!=null)ActionComplete(this);
	}
	#endregion
	
	#region save/load
	public override void LoadConnections (BinaryReader reader)
	{
		base.LoadConnections(reader);
		// triggerAction is false here, so restoring a save updates the chase state and bubbles
		// without queuing the cutscene.
		RefreshChasingPlayer(false);
		_player.PropertyChanged += OnPlayerPropertyChanged;
	}
	#endregion
}
