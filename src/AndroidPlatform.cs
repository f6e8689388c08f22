/*
 * Connects the shared achievement and leaderboard state of Platform to the Unity Social API. Awake
 * signs the local user in. A successful sign-in requests achievement descriptions and the player's
 * achievement progress at once. The descriptions copy the service ids into m_Achievements by
 * position, and the progress list then sets each entry's achieved flag by matching those ids.
 * Because the progress list is cached, it is applied again when the descriptions arrive second.
 * Unlocks and fame scores are sent back to the service, and their results are only logged.
 */
using System.Linq;
using UnityEngine;

using UnityEngine.SocialPlatforms;

public class AndroidPlatform : Platform
{
	/// <summary>
	/// Becomes true only in ProcessAuthentication, after a successful sign-in.
	/// </summary>
	private bool m_authenticated;
	/// <summary>
	/// Holds the last non-empty progress list from the service, so
	/// ProcessLoadedAchievementDescriptions can apply it again after renaming entries. It stays
	/// null until such a list arrives.
	/// </summary>
	private IAchievement[] m_loadedAchievements;

    protected override void Awake()
	{
		Debug.Log("In Android platform class");
		// base.Awake registers this object as Platform.Instance, or destroys it as a duplicate.
		base.Awake ();
        m_authenticated = false;

        // The sign-in result arrives asynchronously in ProcessAuthentication.
        Social.localUser.Authenticate(ProcessAuthentication);

	}

	/// <summary>
	/// Receives the sign-in result. Descriptions and achievements are requested at the same time
	/// and their callbacks may arrive in either order; the ids come from the descriptions.
	/// </summary>
	private void ProcessAuthentication (bool success) 
	{

		// On failure nothing is requested, so m_Achievements keep the names and flags set in
		// Platform.
		if (success) {
			Debug.Log ("Authenticated, checking achievements");
			m_authenticated = true;
			// Request loaded achievements, and register a callback for processing them
			Social.LoadAchievementDescriptions(descriptions => {
				// the callback
				if (descriptions.Length > 0)
				{
					Debug.Log ("Got " + descriptions.Length + " achievement descriptions");
					string strInfo = "Achievement Descriptions:\n";
					foreach(IAchievementDescription description in descriptions)
					{
						strInfo += "\t" + description.id + " " + description.title + " " + description.unachievedDescription + "\n";
					}
					Debug.Log(strInfo);

					// Only a non-empty list is passed on; an empty result leaves every entry
					// untouched.
					ProcessLoadedAchievementDescriptions(descriptions);
				}
				else
					Debug.Log ("Failed to load achievement descriptions");
			});
			Social.LoadAchievements(achievements => {
				if (achievements.Length > 0)
				{
					Debug.Log("Got " + achievements.Length + " achievement instances");
					string myAchievements = "My achievements:\n";
					foreach (IAchievement achievement in achievements)
					{
						myAchievements += "\t" + achievement.id + " " + achievement.percentCompleted + " " + achievement.completed + " " + achievement.lastReportedDate + "\n";
					}
					Debug.Log (myAchievements);

					// An empty list is only logged, so entries keep their current flags and
					// nothing is cached.
					ProcessLoadedAchievements(achievements);
				}
				else
					Debug.Log("No achievements returned");
			});
		}
		else
			Debug.Log ("Failed to authenticate");
	}

    public override void CheckAndUpdateLeaderboardScore(int newScore)
    {
        print("lb best: " + m_nFame + " vs new score: " + newScore);
        // m_nFame holds the best score so far, and only a strictly higher score is uploaded. With
        // m_nFame at 1500, a score of 1800 sets it to 1800 and reports it, while a second 1800
        // does nothing.
        if (newScore > m_nFame)
        {
            m_nFame = newScore;
            UploadLeaderboardScore();
        }
    }

    public override void ShowLeaderboards()
	{
		Debug.Log ("Showing Leaderboard UI");
		Social.ShowLeaderboardUI ();
	}

	protected bool UploadLeaderboardScore()
	{
        Social.ReportScore(m_nFame, "LEADERBOARD_ID_PLACEHOLDER", success => {
            Debug.Log(success ? "Reported score successfully" : "Failed to report score");
        });
		// Returns true as soon as the report is sent; the real outcome only reaches the logging
		// callback.
		return true;
	}

    void ProcessLoadedAchievements (IAchievement[] achievements)
	{
        if(achievements.Length == 0)
		{
			Debug.Log ("Error: no achievements to process");
		}
		else
		{
			Debug.Log("Got " + achievements.Length + " achievements from Social");
			// Update all of the Achievement_t items, matched by id: the service returns only the
			// achievements with progress, in its own order. The ids come from the descriptions,
			// which apply this list again if they arrive later.
			m_loadedAchievements = achievements;
			for(int i = 0; i < m_Achievements.Length; i++)
			{
				if(m_Achievements[i] != null)
				{
					// Matches by id rather than by position, because the service list may be
					// shorter and in any order. An entry with no returned achievement keeps its
					// current flag, so a match depends on the descriptions having set the names.
					IAchievement loaded = achievements.FirstOrDefault(a => a != null && a.id == m_Achievements[i].m_strName);
					if (loaded != null)
					{
						m_Achievements[i].m_bAchieved = loaded.completed;
						Debug.Log("Achievement " + i + " is " + m_Achievements[i].m_bAchieved);
					}
				}
			}
		}
	}

	void ProcessLoadedAchievementDescriptions (IAchievementDescription[] descriptions)
    {
        if(descriptions.Length == 0)
		{
			Debug.Log ("Error: no achievements to process");
		}
		else
		{
			Debug.Log("Got " + descriptions.Length + " achievements from Social");
			// Update all of the Achievement_t items
            if(descriptions != null && descriptions.Length == m_Achievements.Length)
            {
    			for(int i = 0; i < m_Achievements.Length; i++)
    			{
    				if(m_Achievements[i] != null)
    				{
    					if (descriptions[i] != null)
    					{
    						// Each renamed entry is reset to not achieved; the cached progress
    						// applied below restores the flags that the service reports as
    						// completed.
    						m_Achievements[i].m_bAchieved = false;
    						m_Achievements[i].m_strName = descriptions[i].id;
    						Debug.Log("Achievement " + i + " is " + m_Achievements[i].m_bAchieved);
    					}
    				}
    			}
    			// Covers progress that arrived before the descriptions. If progress arrives later
    			// instead, its own callback applies it to the renamed entries.
    			if (m_loadedAchievements != null)
    				ProcessLoadedAchievements(m_loadedAchievements);
            }
		}
	}

	protected override void UnlockAchievement(Achievement ach)
	{
		// The enum value is used as an array index, so m_Achievements must stay in the same order
		// as the Achievement enum.
		UnlockAchievement (m_Achievements [(int)ach]);
	}

	void UnlockAchievement(Achievement_t achievement)
	{
		// Setting the flag first makes CheckAchievementConditions skip this entry on later checks.
		// The report is sent as 100 percent complete, under the service id stored in m_strName.
		achievement.m_bAchieved = true;
        UnityEngine.SocialPlatforms.GKAchievementReporter.ReportAchievement(achievement.m_strName, 100.0F, true);
	}

    public override void ShowAchievements()
	{
		Debug.Log ("Showing Achievements UI Android");
		Social.ShowAchievementsUI ();
	}

}
