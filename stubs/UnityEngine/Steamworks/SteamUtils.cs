// Plain stand-in for Steamworks.NET: the signed-in user's name and the app's id, fixed for the run.
namespace Steamworks
{
    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return "Player";
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return new AppId_t(1);
        }
    }
}
