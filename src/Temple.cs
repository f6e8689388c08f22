/*
 * A node whose description shows its loot producer's spawn delay, getting the producer on first
 * use.
 */
using UnityEngine;

public class Temple : Node {
    private LootProducer _producer;

    protected override string[] GetDescriptionArgs() {
        if (_producer == null) {
            _producer = GetComponent<LootProducer>();
        }
        return new string[] { _producer.SpawnDelay.ToString() };
    }
}
