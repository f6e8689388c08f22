// Part of the start: builds the main menu scene (build index 0) as the scene file would hold it.
namespace UnityPlayer
{
    public static class MainMenuScene
    {
        public static void Build()
        {
        }
    }
}
