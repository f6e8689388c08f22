// Part of the start (stands in for the game scene's data): GameManager's object, "World" and "Tutorial World" with
// their areas, and the cameras.
using Colorful;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using static UnityPlayer.SceneKit;

namespace UnityPlayer
{
    public static partial class GameScene
    {
        static partial void BuildGameManager()
        {
            _gameManager = Obj("GameManager", null, typeof(GameManager), typeof(QuestManager), typeof(WorldInput),
                typeof(SpecialEventManager), typeof(AudioSource));
            GameManager gameManager = _gameManager.GetComponent<GameManager>();
            gameManager.SpecialEventManager = _gameManager.GetComponent<SpecialEventManager>();
            gameManager.MusicClips = Clips(typeof(GameManager.MusicChangeType));
        }

        // The areas of the game world lie side by side, two columns wide, with a border path where
        // neighbours meet: Meadow (the start) > Forest > Desert > Swamp > Island > Volcano.
        static partial void BuildWorlds()
        {
            _world = Obj("World", null, typeof(World));
            Boss(Area<MeadowWorldArea>(_world, "Meadow", 0, 0, 1, Direction.East), Character.BossType.SpiritStatue);
            Boss(Area<ForestWorldArea>(_world, "Forest", 1, 0, 2, Direction.West, Direction.North), Character.BossType.Dragon);
            Boss(Area<DesertWorldArea>(_world, "Desert", 1, 1, 3, Direction.South, Direction.West), Character.BossType.SandWurm);
            Boss(Area<SwampWorldArea>(_world, "Swamp", 0, 1, 4, Direction.East, Direction.North), Character.BossType.ShadowKing);
            Boss(Area<IslandWorldArea>(_world, "Island", 0, 2, 5, Direction.South, Direction.East), Character.BossType.Crab);
            Boss(Area<VolcanoWorldArea>(_world, "Volcano", 1, 2, 6, Direction.West), Character.BossType.Demon);
            Obj("CloudParticles", _world.transform, typeof(ParticleSystem), typeof(CloudParticleManager));

            _tutorialWorld = Obj("Tutorial World", null, typeof(TutorialWorld));
            Area<TutorialWorldArea>(_tutorialWorld, "Tutorial", 0, 0, 1, Direction.East).GetComponent<TutorialWorldArea>().TownCount = 0;
            Area<WorldArea>(_tutorialWorld, "Wilderness", 1, 0, 1, Direction.West);
            Obj("CloudParticles", _tutorialWorld.transform, typeof(ParticleSystem), typeof(CloudParticleManager));
        }

        static GameObject Area<T>(GameObject world, string name, int column, int row, int difficulty, params Direction[] paths) where T : WorldArea
        {
            GameObject go = Obj(name, world.transform, typeof(T), typeof(WorldAreaBorder));
            T area = go.GetComponent<T>();
            area.WorldWidth = 12;
            area.WorldHeight = 10;
            go.transform.position = new Vector3(column * area.WorldWidth, row * area.WorldHeight, 0f);
            area.Difficulty = difficulty;
            area.Skin = Resources.Load<WorldAreaSkin>("Skins/" + (typeof(T) == typeof(WorldArea) || typeof(T) == typeof(TutorialWorldArea) ? "Meadow" : name));
            // The theme is an AudioClip made with new and given only a name, so it holds no audio.
            // In Unity, AudioClip has no public constructor, and clips are loaded or made with
            // AudioClip.Create.
            area.ThemeMusic = new AudioClip { name = name + " Theme" };
            go.GetComponent<WorldAreaBorder>().Paths = paths;
            Obj("Clouds", go.transform, typeof(Clouds));
            return go;
        }

        static void Boss(GameObject area, Character.BossType boss)
        {
            area.GetComponent<WorldArea>().BossPrefab = Resources.Load<Character>("Characters/Bosses/" + boss);
        }

        static partial void BuildCameras()
        {
            GameObject main = Obj("Main Camera", null, typeof(Camera), typeof(CameraController), typeof(FastVignette),
                typeof(BloomOptimized), typeof(TiltShift), typeof(VintageFast), typeof(ContrastVignette));
            main.transform.position = new Vector3(0f, 0f, -50f);
            Obj("GUI Camera", null, typeof(Camera));
        }
    }
}
