/*
 * Keeps the attached LootProducer stocked with a Book2 loot pack holding one randomly chosen
 * equipment trait, and rerolls that trait each time the producer reports produced loot. Saving
 * writes the trait's type as one byte and loading rebuilds the pack from it, both ahead of the
 * base node data.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

public class School : Node {

    LootProducer producer;

    public School() { }

    protected override void Awake() {
        base.Awake();
        
        producer = GetComponent<LootProducer>();
        // Rerolls after every production, so the next book can carry a different trait.
        producer.LootProduced += RandomizeBook;
    }

    public override void Initialize() {
        RandomizeBook();

        base.Initialize();
    }

    protected override string[] GetDescriptionArgs() {
        // Fetched here too in case Awake has not assigned producer yet.
        if (producer == null)
            producer = GetComponent<LootProducer>();

        return new string[] {
            producer.SpawnDelay.ToString()
        };
    }

    void RandomizeBook(LootHost _loothost = null)
    {
        SetBookTrait(LootFactory.RandomTrait(0));
    }

    void SetBookTrait(Equipment trait)
    {
        var pack = LootFactory.Create(LootPackType.Book2);
        // Clearing leaves the chosen trait as the only entry, which SaveObjects reads back as
        // Loot[0].
        pack.Loot.Clear();
        pack.Loot.Add(trait);
        producer.Loot = pack;
    }

    public override void SaveObjects(BinaryWriter writer)
    {
        // This byte must come before the base data, matching the read order in LoadObjects.
        writer.Write((byte)((((producer.Loot as LootPack).Loot[0] as Equipment)).Type));
        
        base.SaveObjects(writer);
    }

    public override void LoadObjects(BinaryReader reader)
    {
        SetBookTrait(LootFactory.Create((EquipmentType)reader.ReadByte()));

        base.LoadObjects(reader);
    }
}
