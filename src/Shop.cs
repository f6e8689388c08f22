/*
 * Holds a shop node's stock as two index-aligned lists, Items and their matching Prices, filled
 * either by Initialize for a new node or by LoadObjects from a save. Awake must run first because
 * it creates both lists and caches the player and event view from the GameManager. Entering the
 * node opens the shop event with this node as its subject. The node listens for that event view
 * going inactive only for the length of one visit.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Shop : Node {
    protected Player _player;
    private EventView _eventView;

    public List<Loot> Items { get; set; }
    public List<Loot> Prices { get; set; }

    protected override void Awake() {
        base.Awake();
        Items = new List<Loot>();
        Prices = new List<Loot>();

        GameManager gameManager = GameManager.Instance;
        _player = gameManager.Player;
        _eventView = gameManager.EventView;
    }

    /// <summary>
    /// A placed shop is stocked with an item and two traits up to its area's rarity, each priced
    /// in money at its price. A missing one leaves its slot empty.
    /// </summary>
    public override void Initialize() {
        base.Initialize();
        int rarity = HostWorldArea.Difficulty;
        for (int i = 0; i < 3; i++) {
            Equipment item = i == 0 ? LootFactory.RandomItem(LootCategory.General, 0, rarity) : LootFactory.RandomTrait(0, rarity);
            Items.Add(item);
            // A null item still gets a null price, so Prices[i] stays the price of Items[i].
            Prices.Add(item != null ? LootFactory.Create(StatBonusType.Money, item.Price) : null);
        }
    }

    public override void PlayerEnters() {
        // The handler is added on each visit and removed when the view deactivates, so repeated
        // visits don't stack handlers.
        _eventView.ActiveChanged += OnEventActiveChanged;
        _eventView.StartEvent(EventType.Shop, this);
    }

    public void OnEventActiveChanged(bool active) {
        if (!active) {
            _eventView.ActiveChanged -= OnEventActiveChanged;
        }
    }

    public override void SaveObjects(BinaryWriter writer) {
        base.SaveObjects(writer);
        // Each list is written as a one-byte count followed by its entries, Items first.
        // LoadObjects must read them back in the same order.
        writer.Write((byte)Items.Count);
        for (int i = 0; i < Items.Count; i++) {
            LootFactory.Save(Items[i], writer);
        }

        writer.Write((byte)Prices.Count);
        for (int i = 0; i < Prices.Count; i++) {
            LootFactory.Save(Prices[i], writer);
        }
    }

    public override void LoadObjects(BinaryReader reader) {
        base.LoadObjects(reader);
        // Loaded entries are appended to whatever the lists already hold.
        int itemsCount = reader.ReadByte();
        for (int i = 0; i < itemsCount; i++) {
            Items.Add(LootFactory.Load(reader));
        }

        int pricesCount = reader.ReadByte();
        for (int i = 0; i < pricesCount; i++) {
            Prices.Add(LootFactory.Load(reader));
        }
    }
}
