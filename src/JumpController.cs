/*
 * Moves an AI character by jumping instead of walking. Every YearsBetweenJumps refreshes, it picks
 * a random node of MoveNodeType in its area and sets that node as both Destination and TargetNode.
 * Between jumps the refresh changes nothing. The countdown is saved and loaded, and the list of
 * candidate nodes is rebuilt at Initialize and before loading connections.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System;

public class JumpController : CharacterControllerAI, IActionable
{
	#region IActionable
	public event Action<IActionable> ActionComplete;
	#endregion

	private List<Node> _moveNodes;
	public NodeType MoveNodeType;
	public int YearsBetweenJumps = 5;
	private int _yearsUntilNextJump;
	private Player _player;
	
	
	#region Mono
	
	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();
		_player = GameManager.Instance.Player;
	}
	
	#endregion
	
	// Returns all nodes that match the type passed.
	public List<Node> GetMoveNodes(NodeType nType)
	{
		return _character.HostWorldArea.FindNodes(nType);
	}

	#region CharacterControllerAI
	
	public override void Initialize ()
	{
		base.Initialize ();
		
		RefreshMoveNodes();
		_yearsUntilNextJump = YearsBetweenJumps;
	}
	
	private void RefreshMoveNodes()
	{
		_moveNodes = GetMoveNodes(MoveNodeType);
	}
	
	#endregion
	
	#region IActionable
	public bool HasAction ()
	{
		return false;
	}
	
	public void DoAction ()
	{		
	}
	#endregion

	#region Checks
	/// <summary>
	/// This is true right after Initialize and right after each jump, when the counter has just
	/// been reset.
	/// </summary>
	public bool IsJumpingThisTurn()
	{
		if(_yearsUntilNextJump==YearsBetweenJumps)
		{
			return true;
		}
		return false;

	}
	#endregion
	public override void RefreshPossibleMoves (bool mustMove = false, bool includeBorderPaths = true)
	{
		// With YearsBetweenJumps at 5, the counter starts at 5 and drops to 4, 3, 2, 1, 0. The
		// fifth refresh jumps and resets it to 5.
		_yearsUntilNextJump--;
		if(_yearsUntilNextJump<=0)
		{
			// _moveNodes must hold at least one node at this point.
			Destination = _moveNodes[UnityEngine.Random.Range(0,_moveNodes.Count)].WorldAreaCoords;

			_yearsUntilNextJump = YearsBetweenJumps;
			
			TargetNode = _character.HostWorldArea.GetNodeAt(Destination);
		}
	}
	#region save/load
	
	public override void SaveObjects (BinaryWriter writer)
	{
		base.SaveObjects(writer);
		// The countdown is written after the base data, and LoadObjects reads it back in the same
		// order.
		writer.Write(_yearsUntilNextJump);
	}
	public override void LoadObjects (BinaryReader reader)
	{
		base.LoadObjects(reader);
		_yearsUntilNextJump = reader.ReadInt32();
	}
	
	public override void LoadConnections (BinaryReader reader)
	{
		// The node list is rebuilt before the base loads connections, so it reflects the loaded
		// world area.
		RefreshMoveNodes();
		base.LoadConnections(reader);
	

	}
	#endregion
}
