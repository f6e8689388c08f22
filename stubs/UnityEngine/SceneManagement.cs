// Part of the plain stand-in for the Unity engine: scenes by build index, each built by the builder the host registered.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly int _buildIndex;

        internal Scene(int buildIndex)
        {
            _buildIndex = buildIndex;
        }

        public int buildIndex
        {
            get { return _buildIndex; }
        }
    }

    // Loads happen at the start of the next frame, as in Unity.
    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(Engine.ActiveScene);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestScene(sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Engine.RequestSceneAsync(sceneBuildIndex);
        }
    }
}
