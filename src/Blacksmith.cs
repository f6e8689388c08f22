/*
 * On each year change, adds lifespan to the town improvements next to any town that neighbours
 * this blacksmith, scaled by the years passed. It records the year it last paid out, so several
 * years passed at once are all counted.
 */
using System.Collections.Generic;
using UnityEngine;

public class Blacksmith : Node
{
	int _prevRepairYear;

	public int RepairPerYear;

	protected override void Awake()
	{
		base.Awake();

		GameManager.Instance.YearChanged += OnYearChanged;
		// Loading skips Initialize; it creates nodes once the year is read.
		_prevRepairYear = GameManager.Instance.CurrentYear;
	}

	protected override string[] GetDescriptionArgs() { return new string[] { RepairPerYear.ToString() }; }

	public override void Initialize()
	{
		base.Initialize();

		_prevRepairYear = GameManager.Instance.CurrentYear;
	}

	void OnYearChanged( int currentYear )
	{
		// fix up adjacent towns' improvements
		List<Node> neighbors = HostWorldArea.GetNeighbors( this );
		// For example, with RepairPerYear 2 and a last payout in year 10, a change to year 13
		// gives 6 lifespan.
		int repairGiven = (currentYear - _prevRepairYear) * RepairPerYear;
		_prevRepairYear = currentYear;

		for( int i = 0; i < neighbors.Count; i++ )
		{
			Town town = neighbors[i] as Town;

			if( town != null )
			{
				List<Node> townNeighbors = HostWorldArea.GetNeighbors( town );

				for( int j = 0; j < townNeighbors.Count; j++ )
				{
					TownImprovement townImprovement = townNeighbors[j].GetComponent<TownImprovement>();
					LifespanTracker tracker = townNeighbors[j].GetComponent<LifespanTracker>();

					// Only nodes with both components are repaired. An improvement next to two
					// such towns is repaired once for each of them.
					if( townImprovement != null && tracker != null )
					{
						tracker.Lifespan += repairGiven;
					}
				}
			}
		}
	}

	protected override void OnDestroy()
	{
		// Unsubscribes so the game manager stops calling into a destroyed node.
		GameManager.Instance.YearChanged -= OnYearChanged;

		base.OnDestroy();
	}
}
