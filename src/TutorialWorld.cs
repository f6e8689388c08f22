using UnityEngine;

/// <summary>
/// World implementation for the tutorial.
/// </summary>
public class TutorialWorld : WorldBase
{
    public event System.Action TutorialSkipped;

    public GameObject SkipTutorialButton;

    TutorialWorldArea _currentWorldArea;

    protected override void Awake() {
        base.Awake();

        SkipTutorialButton.SetActive(false);
    }

    public override void Generate() {
        //The tutorial has three world areas: The tutorial, Goldhaven, and the outskirts of the wilderness
        //goldhaven and the wilderness are created by the base
        base.Generate();

        // Area 0 must be the tutorial area and area 1 the next area; each is assumed to contain at
        // least one BorderPath.
        _currentWorldArea = WorldAreas[0] as TutorialWorldArea;
        BorderPath outBorderPath = WorldAreas[0].FindNodes<BorderPath>()[0];
        BorderPath inBorderPath = WorldAreas[1].FindNodes<BorderPath>()[0];

        // Links the tutorial's exit border to the next area's entry border so leaving the tutorial
        // walks the player into it.
        outBorderPath.Destination = inBorderPath;

        // Skipping is offered only after generation, when the world exists to reset into.
        SkipTutorialButton.SetActive(true);
    }

    void Start() {
        //Move the player to the starting position
        Player player = GameManager.Instance.Player;

        //this is hokey, but I'm convinced it doesn't need to be pretty for this specific code.
        Vector2 startPos = transform.Find("Player Start Position").position;
        // Places the player in the first area whose grid has a node at the start marker; if none
        // does, the player is not placed.
        for (int i = 0; i < WorldAreas.Length; i++) {
            Node node = WorldAreas[i].GetNodeAt(startPos);
            if (node != null) {
                if (node != null)
                    node.AddCharacter(player, true, true);
                break;
            }
        }
    }

    void OnDisable() {
        // Checks for null because the button may already be destroyed during scene teardown.
        if (SkipTutorialButton != null)
            SkipTutorialButton.SetActive(false);

        //if we leave the tutorial, or in the middle of the tutorial, we want to close everything!
        for (int i = 0; i < WorldAreas.Length; i++)
            WorldAreas[i].CloseAll();

        //reset the player target when we exit the tutorial
        GameManager.Instance.ForcedPlayerTarget = null;
    }

    #region WorldBase overrides
    public override bool IsOpen(Vector3 position) {
        bool isOpen = false;
        for (int i = 0; i < WorldAreas.Length; i++) {
            // A position counts as open if any area's clouds have cleared it.
            isOpen = WorldAreas[i].Clouds.IsOpen(position);
            if (isOpen)
                break;
        }
        return isOpen;
    }
    // find the node for the pos
    public override Node GetNode(Vector2 position) {
        Node node = null;
        for (int i = 0; i < WorldAreas.Length; i++) {
            // Returns the node from the first area that has one there, or null if no area covers
            // the position.
            node = WorldAreas[i].GetNodeAt(position);
            if (node != null)
                break;
        }
        return node;
    }
    #endregion

    public void OnSkipClicked() {
        //only run this if we are waiting for the player to move or something, otherwise it will invalidate the current sequence
        if (GameManager.Instance.WaitingForPlayerMove()) {
            //first remove all of the items and equipment from the player
            for (int i = 0; i < GameManager.Instance.Player.Equipment.Length; i++)
                if (GameManager.Instance.Player.Equipment[i])
                    GameManager.Instance.Player.RemoveEquipment(i);
            //then reset the inventory and stats
            GameManager.Instance.Player.Reset();
            //Then do the randomization thing
            CharacterFactory.RandomizeCharacter(GameManager.Instance.Player, CharacterType.All);

            // Cleared before raising the event so the sequences' end logic runs with the tutorial
            // idle.
            GameManager.Instance.TutorialBusy = false;

            if (TutorialSkipped != null)
                TutorialSkipped();
        }
    }

    #region save/load
    public override void SaveObjects(System.IO.BinaryWriter writer) {
        //nothing to save
    }

    public override void LoadObjects(System.IO.BinaryReader reader) {
        //nothing to load
    }

    public override void SaveConnections(System.IO.BinaryWriter writer) {
        //nothing to save
    }

    public override void LoadConnections(System.IO.BinaryReader reader) {
        //nothing to load
    }
    #endregion
}
