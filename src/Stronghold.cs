/*
 * Sets a stat-bonus producer's value to a base amount plus a bonus for each neighbouring town
 * whose type is named "Fort". The base is read from the producer in Awake. Neighbour towns are
 * gathered on the first refresh and watched for type changes, which trigger a recount. Example:
 * base 2, BonusStrengthPerFort 1 and two Fort neighbours give 4.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Stronghold : Node {
    public int BonusStrengthPerFort = 1;
    private StatBonusProducer _producer;
	private List<Town> _neighborTowns;
    private int _baseProductionValue;

	protected override void Awake () {
		base.Awake();
        _producer = GetComponent<StatBonusProducer>();
        _baseProductionValue = _producer.StatValue;
		_neighborTowns = new List<Town>();
	}

	public override void Initialize () {
		// The value is set before the base Initialize runs.
		RefreshProductionValue();
		base.Initialize();
	}

    protected override string[] GetDescriptionArgs() {
        if (_producer == null) {
            _producer = GetComponent<StatBonusProducer>();
        }
        // The description arguments are the current value, the spawn delay and the per-fort bonus,
        // in that order.
        return new string[] { _producer.StatValue.ToString(), _producer.SpawnDelay.ToString(), BonusStrengthPerFort.ToString() };
    }

    private void OnTownTypeChanged(TownType townType) {
		RefreshProductionValue();
	}

	private void RefreshProductionValue () {

		// Neighbours are gathered only while the list is empty, so a stronghold with no town
		// neighbours searches again on every refresh.
		if (_neighborTowns.Count == 0) {
			List<Node> neighbors = HostWorldArea.GetNeighbors(this);
			for (int i = 0; i < neighbors.Count; i++) {
				Town neighborTown = neighbors[i] as Town;
				if (neighborTown != null) {
					_neighborTowns.Add(neighborTown);
					neighborTown.TownTypeChanged += OnTownTypeChanged;
				}
			}
		}

		int fortCount = 0;
		for (int i = 0; i < _neighborTowns.Count; i++) {
			if (_neighborTowns[i].TownType.name == "Fort") {
                fortCount++;
            }
        }

        _producer.StatValue = _baseProductionValue + (fortCount * BonusStrengthPerFort);
    }

	protected override void OnDestroy() {
		for (int i = 0; i < _neighborTowns.Count; i++) {
			_neighborTowns[i].TownTypeChanged -= OnTownTypeChanged;
		}
		base.OnDestroy();
	}

	public override void LoadConnections (BinaryReader reader) {
		// Loading recomputes the value before the base connections load.
		RefreshProductionValue();
		base.LoadConnections(reader);
	}
}
