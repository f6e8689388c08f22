/*
 * Links two station nodes into a two-way connection that carries the player between them. Until it
 * is connected, a station's producer makes tickets whose Source is that station. A player holding
 * a ticket from another station spends it through DoAction, which sets ConnectedStation on both
 * ends. That clears both nodes, completes the quest, stops production and removes the station's
 * tracked tickets. Afterwards PlayerEnters moves the player to the partner, and a save stores the
 * partner's position.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Station : Node {
    private LootProducer _producer;
    private Station _connectedStation;
    private NodeClearedHandler _clearedHandler;

    private int _stationID;
    /// <summary>
    /// Tickets this station produced that are still in play, so connecting can take them back out
    /// of the world.
    /// </summary>
    private List<Equipment> _producedTickets;
    
    public Station ConnectedStation {
        get {
            return _connectedStation;
        }
        set {
            // This guard ends the two-way assignment: A sets B's partner to A, B then sets A's
            // partner to B, and that value is already current.
            if (_connectedStation != value) {
                if (_connectedStation != null) {
                    // Drops the destroy handler on the old partner so its destruction no longer
                    // resets this station.
                    _connectedStation.Destroyed -= OnConnectedStationDestroyed;
                }

                _connectedStation = value;

                if (_connectedStation != null) {
                    _connectedStation.Destroyed += OnConnectedStationDestroyed;
                    _connectedStation.ConnectedStation = this;
                    _clearedHandler.Cleared = true;

                    if (Quest != null) {
                        Quest.Complete = true;
                    }

                    Enterable = true;
                    TownImprovement = false;

                    _producer.StopProduction();
                    for (int i = 0; i < _producedTickets.Count; i++) {
                        if (_producedTickets[i] != null) {
                            // A ticket lying on a node has a HostNode; one without a HostNode is
                            // taken from the player.
                            if (_producedTickets[i].HostNode != null) {
                                _producedTickets[i].HostNode.RemoveLoot(_producedTickets[i]);
                            } else {
                                GameManager.Instance.Player.RemoveLoot(_producedTickets[i]);
                            }
                        }
                    }
                    _producedTickets.Clear();
                }
                else {
                    if (_connectedStation != null) {
                        _connectedStation.ConnectedStation = null;
                    }
                    // Disconnecting, for example when the partner is destroyed, reverses the
                    // connected state: uncleared, not enterable and producing again.
                    _clearedHandler.Cleared = false;
                    Enterable = false;
                    TownImprovement = true;

                    _producer.StartProduction();
                }
            }
        }
    }

    protected override void Awake() {
        base.Awake();

        _clearedHandler = GetComponent<NodeClearedHandler>();
        _producer = GetComponent<LootProducer>();
        _producer.LootProduced += OnTicketProduced;
        _producedTickets = new List<Equipment>();
        _stationID = 1;
    }

    protected override string[] GetDescriptionArgs() {
        // The component is fetched here as well, in case descriptions are built before Awake has
        // cached it.
        if (_producer == null) {
            _producer = GetComponent<LootProducer>();
        }
        return new string[] { _producer.SpawnDelay.ToString() };
    }

    public override void Initialize() {
        base.Initialize();
        _clearedHandler.Initialize();
        Enterable = false;
        // The quest is the world's single ConnectStationsQuest, completed by the first connection.
        Quest = ((World)HostWorldArea.HostWorld).ConnectStationsQuest;
    }

    private void OnTicketProduced(LootHost ticketHost) {
        Equipment ticket = (Equipment)ticketHost.Loot;
        ticket.Source = this;
        _producedTickets.Add(ticket);
        // Entries that have become null are pruned each time a ticket is added.
        _producedTickets.RemoveAll(t => t == null);
    }

    public override bool HasAction() {
        bool hasAction = false;
        Player player = GameManager.Instance.Player;
        if (!_clearedHandler.Cleared) {
            for (int i = 0; i < player.Equipment.Length; i++) {
                if (player.Equipment[i] != null && player.Equipment[i].Type == EquipmentType.Ticket) {
				    // A ticket whose Source isn't a Station also counts here, because
				    // ReferenceEquals(null, this) is false.
				    Station source = player.Equipment[i].Source as Station;
				    if (!ReferenceEquals(source, this)) {
                        hasAction = true;
                        break;
                    }
                }
            }
        }
        return hasAction;
    }

    public override void DoAction() {
        if (!_clearedHandler.Cleared) {
            StartCoroutine(DoConnect());
        }
    }

    private IEnumerator DoConnect() {
        Player player = GameManager.Instance.Player;
        for (int i = 0; i < player.Equipment.Length; i++) {
            // Only the first qualifying ticket, in equipment slot order, is spent.
            if (player.Equipment[i] != null && player.Equipment[i].Type == EquipmentType.Ticket && player.Equipment[i].Source != null) {
                Station otherStation = player.Equipment[i].Source.GetComponent<Station>();
                if (otherStation != null && !ReferenceEquals(otherStation, this)) {
                    player.PlayAttack();
                    yield return new WaitForSeconds(0.3f);
                    player.RemoveEquipment(i);
                    SoundEffectsController.Play(SoundType.StationWhistle);
                    ConnectedStation = otherStation;
                    Scaler.Pulse();
                    break;
                }
            }
        }

        // Completion is reported whether or not a ticket was spent.
        ReportActionComplete();
    }

    public override void PlayerEnters() {
        base.PlayerEnters();

        if (ConnectedStation != null) {
            Player player = GameManager.Instance.Player;
            // The player is moved to the partner's coordinates after its neighbours are opened,
            // then moves are refreshed and the camera retargeted.
            ConnectedStation.HostWorldArea.OpenNeighbors(ConnectedStation.WorldAreaCoords);
            ConnectedStation.AddCharacter(player, true, true);
            player.Controller.RefreshPossibleMoves();
            CameraController cameraController = GameManager.Instance.CameraController;
            cameraController.TargetPosition = player.transform.position;
        }
    }

    private void OnConnectedStationDestroyed(Node connectedStation) {
        ConnectedStation = null;
    }

    public void AddTicket(Equipment ticket) {
        _producedTickets.Add(ticket);
    }

    public override void SaveConnections(BinaryWriter writer) {
        base.SaveConnections(writer);

        // The save format is a flag, then the partner's x and y as floats, which LoadConnections
        // reads back in that order.
        writer.Write(ConnectedStation != null);
        if (ConnectedStation != null) {
            writer.Write(ConnectedStation.transform.position.x);
            writer.Write(ConnectedStation.transform.position.y);
        }
    }

    public override void LoadConnections(BinaryReader reader) {
        base.LoadConnections(reader);

        bool hasConnectedStation = reader.ReadBoolean();
        if (hasConnectedStation) {
            Vector2 connectedStationCoords = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            // The partner may already have linked this station while it loaded, through the
            // two-way setter.
            if (ConnectedStation == null) {
                ConnectedStation = GameManager.Instance.World.GetNode(connectedStationCoords) as Station;
            }
        }
    }
}
