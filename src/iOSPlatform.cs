/*
 * Connects the game to Game Center through Unity's Social API. Awake starts authentication, and on
 * success two asynchronous requests fetch achievement descriptions and the player's achievement
 * progress. Descriptions assign ids to m_Achievements by position, and progress is matched to
 * those ids. Because the two replies may arrive in either order, the progress list is kept and
 * applied again after the descriptions. Higher fame scores go to the "fame" leaderboard, and each
 * unlock sets the local flag and reports full completion.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.SocialPlatforms.Impl;

public class iOSPlatform : Platform {

    private bool m_authenticated;
    /// <summary>
    /// Holds the last progress list received, so ProcessLoadedAchievementDescriptions can apply it
    /// again after renaming the slots.
    /// </summary>
    private IAchievement[] m_loadedAchievements;

    protected override void Awake() {
        Debug.Log("In ios platform class");

        base.Awake();

        m_authenticated = false;

        // Authentication completes asynchronously; ProcessAuthentication receives the result
        // later.
        Social.localUser.Authenticate(ProcessAuthentication);
    }

    void ProcessAuthentication(bool success) {
        if (success) {
            Debug.Log("Authenticated, checking achievements");
            m_authenticated = true;

            // Request loaded achievements, and register a callback for processing them
            Social.LoadAchievementDescriptions(descriptions => {
                // An empty array is treated as a failure, so no ids are assigned.
                if (descriptions.Length > 0)
                {
                    Debug.Log("Got " + descriptions.Length + " achievement descriptions");
                    string diagnostics = "Achievement Descriptions:\n";
                    foreach (IAchievementDescription ach in descriptions) {
                        diagnostics += "\t" + ach.id + " " + ach.title + " " + ach.unachievedDescription + "\n";
                    }
                    Debug.Log(diagnostics);

                    ProcessLoadedAchievementDescriptions(descriptions);
                }
                else
                    Debug.Log("Failed to load achievement descriptions");
            });

            Social.LoadAchievements(achievements => {
                if (achievements.Length > 0) {
                    Debug.Log("Got " + achievements.Length + " achievement instances");
                    string diagnostics = "My achievements:\n";
                    foreach (IAchievement achievement in achievements) {
                        diagnostics += "\t" + achievement.id + " " + achievement.percentCompleted + " " + achievement.completed + " " + achievement.lastReportedDate + "\n";
                    }
                    Debug.Log(diagnostics);

                    ProcessLoadedAchievements(achievements);
                } else
                    Debug.Log("No achievements returned");
            });
        } else
            Debug.Log("Failed to authenticate");
    }

    public override void CheckAndUpdateLeaderboardScore(int newScore) {
        MonoBehaviour.print("lb best: " + m_nFame + " vs new score: " + newScore);
        // Only a strict improvement is reported: with m_nFame at 120, a score of 150 sets it to
        // 150 and reports it, while 120 or less does nothing.
        if (newScore > m_nFame) {
            m_nFame = newScore;
            UploadLeaderboardScore();
        }
    }

    public override void ShowLeaderboards() {
        Debug.Log("Showing Leaderboard UI");

        Social.ShowLeaderboardUI();
    }

    protected bool UploadLeaderboardScore() {

        // ReportScore is asynchronous and its outcome is only logged, so true is returned before
        // the report finishes and m_nFame stays raised even if the report fails.
        Social.ReportScore(m_nFame, "fame", (bool success) => {
            Debug.Log(success ? "Reported score successfully" : "Failed to report score");
        });

        return true;
    }

    void ProcessLoadedAchievements(IAchievement[] achievements) {
        if (achievements.Length == 0)
            Debug.Log("Error: no achievements to process");
        else {
            Debug.Log("Got " + achievements.Length + " achievements from Social");

            // Matches by id, as the server returns only the achievements with progress, in its own
            // order. The ids come from the descriptions, which apply this list again if they
            // arrive later.
            m_loadedAchievements = achievements;
            for (int i = 0; i < m_Achievements.Length; i++) {
                // FirstOrDefault returns null when no loaded entry has this id, which leaves the
                // slot's flag unchanged.
                IAchievement loaded = achievements.FirstOrDefault(a => a != null && m_Achievements[i] != null && a.id == m_Achievements[i].m_strName);
                if (loaded != null) {
                    m_Achievements[i].m_bAchieved = loaded.completed;
                    Debug.Log("Achievement " + i + " is " + m_Achievements[i].m_bAchieved);

                }
            }
        }
    }

    void ProcessLoadedAchievementDescriptions(IAchievementDescription[] descriptions) {
        if (descriptions.Length == 0)
            Debug.Log("Error: no achievements to process");
        else {
            Debug.Log("Got " + descriptions.Length + " achievements from Social");

            // Ids are assigned by index only when the counts match exactly; otherwise the slots
            // keep their previous names.
            if (descriptions != null && descriptions.Length == m_Achievements.Length) {
                for (int i = 0; i < m_Achievements.Length; i++) {
                    if (m_Achievements[i] != null && descriptions[i] != null) {
                        // The flag is cleared before the cached progress is applied again below,
                        // so a renamed slot ends up set only if that progress marks its id
                        // completed.
                        m_Achievements[i].m_bAchieved = false;
                        m_Achievements[i].m_strName = descriptions[i].id;
                        Debug.Log("Achievement " + i + " is " + m_Achievements[i].m_bAchieved);

                    }
                }
                if (m_loadedAchievements != null)
                    ProcessLoadedAchievements(m_loadedAchievements);
            }
        }
    }

    protected override void UnlockAchievement(Platform.Achievement ach) {
        // The enum value is used directly as an index, so the order of Platform.Achievement must
        // match m_Achievements.
        UnlockAchievement(m_Achievements[(int)ach]);
    }

    private void UnlockAchievement(Achievement_t achievement) {

        achievement.m_bAchieved = true;

        // m_strName holds the Game Center id once descriptions have been applied, and 100.0f
        // reports the achievement as fully complete.
        GKAchievementReporter.ReportAchievement(achievement.m_strName, 100.0f, true);
    }

    public override void ShowAchievements() {
        Debug.Log("Showing Achievements UI iOS");
        Social.ShowAchievementsUI();
    }
}
