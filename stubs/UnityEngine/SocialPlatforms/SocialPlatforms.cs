// Plain stand-in for Unity's UnityEngine.SocialPlatforms types and the GKAchievementReporter plug-in:
// no user is ever signed in, so nothing is reported.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Signing in always reports failure to the callback, and reporting an achievement does
    /// nothing.
    /// </summary>
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
        DateTime lastReportedDate { get; }
    }

    public interface IAchievementDescription
    {
        string id { get; }
        string title { get; }
        string unachievedDescription { get; }
    }

    public static class GKAchievementReporter
    {
        public static void ReportAchievement(string id, float percent, bool showsCompletionBanner)
        {
        }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        public void Authenticate(Action<bool> callback)
        {
            callback(false);
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public static class GameCenterPlatform
    {
    }
}
