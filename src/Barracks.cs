/*
 * Fills its description with its LootProducer's spawn delay, fetched on first use.
 */
using UnityEngine;

public class Barracks : Node
{
	LootProducer _producer;
	protected override string[] GetDescriptionArgs() { if( _producer == null ) { _producer = GetComponent<LootProducer>(); } return new string[] { _producer.SpawnDelay.ToString() }; }
}
