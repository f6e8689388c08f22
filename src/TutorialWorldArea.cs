using UnityEngine;

/// <summary>
/// The implementation for the tutorial world area.
/// </summary>
public class TutorialWorldArea : WorldArea {

    protected override void Awake() {
        base.Awake();

        //Setting this to false indicates that we don't need to generate our lairs, etc.
        _hasLairs = false;
    }

    public override void Generate() {
        //find all of the sibling nodes that have already been designated
        Node[] existingNodes = GetComponentsInChildren<Node>();
        for (int i = 0; i < existingNodes .Length; i++) {
            // Nodes placed by hand in the scene are registered at the coordinates of their
            // position.
            PlaceNode(existingNodes[i], PositionToCoords(existingNodes[i].transform.position), true);

            if (existingNodes[i] is Town)
                Towns.Add(existingNodes[i] as Town);
        }
        
        //generate the borders in preparation for generating the path
        Border.Generate();

        base.Generate();


        //create characters
        Character[] characters = GetComponentsInChildren<Character>();
        for (int i = 0; i < characters.Length; i++) {
            CharacterFactory.RandomizeCharacter(characters[i], CharacterType.Troll);
            AddCharacter(characters[i], true);

            // Each tutorial troll is held at its starting coordinates instead of wandering.
            CharacterControllerAI controller = characters[i].Controller as CharacterControllerAI;
            //in the tutorial, ignore their path
            controller.UseDestination = true;
            // Assumes every child character has an AI controller.
            controller.Destination = characters[i].WorldAreaCoords;
        }

            
        //add the quests to the list of active quests
        Ruin[] ruins = GetComponentsInChildren<Ruin>();
        for (int i = 0; i < ruins.Length; i++)
            Quests.Add(ruins[i].Quest);

    }

    public override void OnDiscovered() {
        base.OnDiscovered();
        //add tutorial start sequence
        TutorialSequence sequence = GetComponent<TutorialSequence>();
        //Have to initialize because otherwise we get some wackiness
        sequence.Initialize();
    }
}
