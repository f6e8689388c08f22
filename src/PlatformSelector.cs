/*
 * Activates only the _steamPlatform object at Awake, deactivating the iOS and Android ones, and
 * forwards leaderboard and achievement UI requests to Platform.Instance when it tests true.
 */
using UnityEngine;

public class PlatformSelector : MonoBehaviour
{
    public GameObject _steamPlatform;
    public GameObject _iosPlatform;
    public GameObject _androidPlatform;

    void Awake()
    {
        Debug.Log("Selecting Platform");
        //activate correct platform
        Debug.Log("PLATFORM: STANDALONE OR EDITOR");
        // No platform check runs here, so every build enables _steamPlatform; unassigned fields
        // throw.
        _steamPlatform.SetActive(true);
        _iosPlatform.SetActive(false);
        _androidPlatform.SetActive(false);
    }

    public void ShowLeaderboardUI()
    {
        if(Platform.Instance)
        {
            Platform.Instance.ShowLeaderboards();
        }
    }

    public void ShowAchievementsUI()
    {
        if(Platform.Instance)
        {
            Platform.Instance.ShowAchievements();
        }
    }
}
