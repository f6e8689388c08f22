// Part of the start: builds the game scene (build index 1) as the scene file would hold it.
// Each part lives in its own file (GameScene.*.cs); objects are created in this order, so their Awake runs in it too.
using UnityEngine;

namespace UnityPlayer
{
    public static partial class GameScene
    {
        // Objects the parts share.
        static GameObject _gameManager;
        static GameObject _world;
        static GameObject _tutorialWorld;
        static GameObject _player;
        static GameObject _hudCanvas;
        static GameObject _worldCanvas;

        public static void Build()
        {
            BuildGameManager();
            BuildWorlds();
            BuildPlayer();
            BuildCameras();
            BuildHud();
            BuildQuestsWindow();
            BuildEventView();
            BuildLootTargets();
            BuildTutorial();
        }

        // GameScene.World.cs: GameManager's object, "World" and "Tutorial World" with their areas, the cameras.
        static partial void BuildGameManager();
        static partial void BuildWorlds();
        static partial void BuildCameras();
        // GameScene.Player.cs: the Player.
        static partial void BuildPlayer();
        // GameScene.Hud.cs: "HUDCanvas", "WorldCanvas" and the windows and panels in them.
        static partial void BuildHud();
        // GameScene.Quests.cs: the quest book under the HUD canvas.
        static partial void BuildQuestsWindow();
        // GameScene.Events.cs: the EventView and its sequences.
        static partial void BuildEventView();
        // GameScene.Loot.cs: the callout targets and the items-on-ground view.
        static partial void BuildLootTargets();
        // GameScene.Tutorial.cs: the tutorial world's hand-placed nodes and its sequence.
        static partial void BuildTutorial();
    }
}
