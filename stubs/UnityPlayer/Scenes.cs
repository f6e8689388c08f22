// Part of the start: the build settings' scene list (build index 0 = main menu, 1 = game).
using UnityEngine;

namespace UnityPlayer
{
    public static class Scenes
    {
        public static void Register()
        {
            EngineHost.RegisterScene(0, MainMenuScene.Build);
            EngineHost.RegisterScene(1, GameScene.Build);
        }
    }
}
