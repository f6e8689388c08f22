/*
 * Links two airship nodes as a pair and flies the player from one to the other. Setting
 * ConnectedAirship on one side also sets it on the other. Each side listens for the other's
 * destruction so it can drop the link. When the player enters a linked airship, they are moved to
 * the partner, which is shown while this one is hidden. The link is saved as the partner's
 * position and restored by looking up the node at that position.
 */
using System.IO;
using UnityEngine;

public class Airship : Node
{
	Airship _connectedStation;
	int _stationID;

	public Airship ConnectedAirship
	{
		get { return _connectedStation; }
		set
		{
			if( _connectedStation != value )
			{
				if( _connectedStation != null )
				{
					_connectedStation.Destroyed -= OnConnectedStationDestroyed;
				}

				_connectedStation = value;

				Enterable = _connectedStation != null;

				if( _connectedStation != null )
				{
					_connectedStation.Destroyed += OnConnectedStationDestroyed;
					// Assigning back to the partner calls this setter once more, and the
					// inequality check at its top ends that call at once, because the field was
					// already set just above.
					_connectedStation.ConnectedAirship = this;
				}
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_stationID = 1;
	}

	protected override string[] GetDescriptionArgs()
	{
		return new string[] { "TODO" };
	}

	public override void PlayerEnters()
	{
		base.PlayerEnters();

		if( ConnectedAirship != null )
		{
			Player player = GameManager.Instance.Player;

			// start flying
			SoundEffectsController.Play( SoundType.Pigeon, 1f, 1f );

			ConnectedAirship.Renderer.enabled = true;
			ConnectedAirship.HostWorldArea.OpenNeighbors( ConnectedAirship.WorldAreaCoords );
			ConnectedAirship.AddCharacter( player, true, true );
			player.Controller.RefreshPossibleMoves( false, true );

			CameraController cameraController = GameManager.Instance.CameraController;
			cameraController.TargetPosition = player.transform.position;

			player.HostWorldArea.OnDiscovered();

			Renderer.enabled = false;
		}
	}

	/// <summary>
	/// Clearing the link through the setter also unsubscribes from the destroyed node and makes
	/// this airship no longer enterable.
	/// </summary>
	void OnConnectedStationDestroyed( Node connectedStation )
	{
		ConnectedAirship = null;
	}

	public override void SaveConnections( BinaryWriter writer )
	{
		base.SaveConnections( writer );

		writer.Write( ConnectedAirship != null );

		if( ConnectedAirship != null )
		{
			writer.Write( ConnectedAirship.transform.position.x );
			writer.Write( ConnectedAirship.transform.position.y );
		}
	}

	public override void LoadConnections( BinaryReader reader )
	{
		base.LoadConnections( reader );

		bool hasConnection = reader.ReadBoolean();
		if( hasConnection )
		{
			Vector2 targetPosition = new Vector2( reader.ReadSingle(), reader.ReadSingle() );
			// Skips the lookup when the partner's own load has already linked both sides.
			if( ConnectedAirship == null )
			{
				ConnectedAirship = GameManager.Instance.World.GetNode( targetPosition ) as Airship;
			}
		}
	}
}
