/*
 * Carries the player to a paired destination node. The action checks both nodes' areas off the
 * visit-all-worlds quest when the world is a World. It then removes the player from this area,
 * activates the destination and moves the player there, reporting completion only when the move
 * ends. The first time the path is discovered it plays a particle effect, and that found flag is
 * saved.
 */
using System.IO;

public class BorderPath : Node
{
	bool _found;

	public BorderPath Destination
	{
		get;
		set;
	}

	public override bool HasAction()
	{
		return Destination != null;
	}

	public override void DoAction()
	{
		if( Destination != null )
		{
			Player player = GameManager.Instance.Player;

			World world = GameManager.Instance.World as World;
			if( world != null )
			{
				// check for completing world quest
				world.VisitAllWorldsQuest.OnItemChecked( HostWorldArea );
				world.VisitAllWorldsQuest.OnItemChecked( Destination.HostWorldArea );
			}

			HostWorldArea.RemoveCharacter( player );
			Destination.SetActive( true );
			player.Controller.TargetNode = Destination;
			// Subscribes before Move so the arrival is heard. The handler unsubscribes itself, so
			// each trip reports completion once.
			player.MoveComplete += OnPlayerMoveComplete;
			player.Move();
		}
		else
		{
			// With no destination the action still reports completion, so whatever waits on it is
			// released.
			ReportActionComplete();
		}
	}

	void OnPlayerMoveComplete( Character player )
	{
		player.MoveComplete -= OnPlayerMoveComplete;

		player.HostWorldArea.OnDiscovered();

		ReportActionComplete();
	}

	public override void OnDiscovered()
	{
		if( !_found )
		{
			PlayEffect( "FX/LevelUpParticleFX", true, 1.5f );
			_found = true;
		}
	}

	public override void OnNewGenerationStarted()
	{
		base.OnNewGenerationStarted();

		if( _found )
		{
			// With radius 0 the loops visit only this node's own coordinates, so a found path
			// reopens just its own cell each generation.
			int radius = 0;
			float radiusSq = radius * radius;
			Coords coords = WorldAreaCoords;
			Coords testCoords = new Coords();
			for( testCoords.y = coords.y - radius; testCoords.y <= coords.y + radius; ++testCoords.y )
			{
				for( testCoords.x = coords.x - radius; testCoords.x <= coords.x + radius; ++testCoords.x )
				{
					if( testCoords.SqrDistance( coords ) <= radiusSq )
					{
						HostWorldArea.Open( testCoords );
					}
				}
			}
		}
	}

	public override void SaveObjects( BinaryWriter writer )
	{
		base.SaveObjects( writer );

		// Written after the base data; LoadObjects reads it back in the same order.
		writer.Write( _found );
	}

	public override void LoadObjects( BinaryReader reader )
	{
		base.LoadObjects( reader );

		_found = reader.ReadBoolean();
	}

	public override string GetName()
	{
		return GetTypeName();
	}
}
