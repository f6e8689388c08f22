/*
 * Drives an AI character that wanders normally while any town in its area is already haunted. Once
 * no town is haunted, it picks a random town as its destination. When it stands on that
 * destination it haunts the spot: it plays effects and sound, marks a Town as haunted, clears the
 * destination and raises ActionComplete.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class GhostController : CharacterControllerAI, IActionable
{
	public event Action<IActionable> ActionComplete;

	private List<Town> _towns;

	#region Unity
	protected override void Awake ()
	{
		base.Awake ();
	}
	#endregion
	bool CheckForHauntedTown()
	{
		_towns =  _character.HostWorldArea.FindNodes<Town>();
		for(int i=0;i<_towns.Count;i++)
		{
			if(_towns[i].Haunted)
			{
				return true;
			}
		}
		return false;
	}
	Coords FindTargetToHaunt()
	{
		_towns = _character.HostWorldArea.FindNodes<Town>();

		if(_towns != null && _towns.Count>0)
		{
			int randIndex = UnityEngine.Random.Range(0,_towns.Count);
			return _towns[randIndex].WorldAreaCoords;
		}
		// If the area has no towns, the character targets its own coordinates. HasAction is then
		// true at once, so the effects play on the spot, and Haunted is not set unless the current
		// node is a Town.
		return _character.WorldAreaCoords;
	}

	#region CharacterControllerAI
	public override void RefreshPossibleMoves (bool mustMove = false, bool includeBorderPaths = true)
	{
		if(CheckForHauntedTown())
		{
			this.UseDestination=false;
			base.RefreshPossibleMoves( mustMove, includeBorderPaths);
		}else
		{
			if(!UseDestination)
			{
				Destination = FindTargetToHaunt();
				UseDestination = true;
			}

			// The destination is checked before moving, so arriving on one turn triggers the
			// haunting during the next refresh.
			if(HasAction())
			{
				DoAction();
			}

			// After doing the task of hauting, gets the move for the next turn.
			base.RefreshPossibleMoves(true, true);
		}
	} 
	#endregion
	
	#region IActionable
	public bool HasAction ()
	{
		if(UseDestination && _character.HostNode.WorldAreaCoords==Destination)
		{
			return true;
		}
		return false;
	}
	
	public void DoAction ()
	{
		this.gameObject.SetActive(true);
		
		HauntTargetNode();
	}
	
	private void HauntTargetNode()
	{
		_character.HostWorldArea.Open(_character.WorldAreaCoords);
		_character.HostNode.PlayEffect("FX/QuestDiscoveredFX", true, 1.5f);
		_character.PlayAttack();

		SoundEffectsController.Play(SoundType.Haunt);
		if(_character.HostNode is Town)
		{
			(_character.HostNode as Town).Haunted = true;
		}
		// Clearing the flag makes the next refresh without a haunted town pick a new random town.
		UseDestination=false;
		if (ActionComplete != null)
			ActionComplete (this);
	}
	#endregion
	

}
