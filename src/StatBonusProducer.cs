/*
 * Keeps Loot as a stat bonus built from StatBonusType and StatValue, rebuilding it in Awake and
 * whenever StatValue changes.
 */
using UnityEngine;

public class StatBonusProducer : LootProducer {
    public StatBonusType StatBonusType;
    [SerializeField]
    private int _statValue;

	public int StatValue {
		get {
			return _statValue;
		}
		set {
			if (_statValue != value) {
				_statValue = value;
				Loot = LootFactory.Create(StatBonusType, value);
			}
		}
	}

	protected override void Awake () {
        Loot = LootFactory.Create(StatBonusType, _statValue);
        base.Awake();
	}
}
