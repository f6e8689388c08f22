/*
 * Fills its description with the spawn delay of the attached LootProducer, which it fetches the
 * first time either member needs it.
 */
using UnityEngine;

public class Academy : Node
{
	LootProducer _producer;
	protected override string Description { get { if( _producer == null ) { _producer = GetComponent<LootProducer>(); } return base.Description; } }
	protected override string[] GetDescriptionArgs() { if( _producer == null ) { _producer = GetComponent<LootProducer>(); } return new string[] { _producer.SpawnDelay.ToString() }; }
}
