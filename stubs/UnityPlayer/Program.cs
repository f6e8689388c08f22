// The start: does the engine's part for a headless run of the game (filled by the issue "The start").
namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
