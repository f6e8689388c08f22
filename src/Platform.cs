/*
 * Holds the game stats, the achievement table and the unlock rules shared by every platform, with
 * empty virtual hooks that a platform subclass overrides to talk to its service. Awake keeps one
 * instance alive across scene loads and exposes it through Instance. Game code updates the m_n
 * stat fields and calls CheckAchievementConditions. That method compares each stat with fixed
 * thresholds and hands each qualifying achievement to UnlockAchievement. Achievements are looked
 * up both by enum value and by position in m_Achievements, so the two must stay aligned.
 */
using UnityEngine;

public abstract class Platform : MonoBehaviour
{
    /// <summary>
    /// The numeric value of each member is its index in m_Achievements, and subclasses rely on this
    /// when turning an Achievement into an array slot.
    /// </summary>
    public enum Achievement
    {
        ACH_FAME_TIER_1,
        ACH_FAME_TIER_2,
        ACH_FAME_TIER_3,
        ACH_FAME_TIER_4,
        ACH_FAME_TIER_5,
        ACH_QUEST_MONUMENT,
        ACH_QUEST_BOSS,
        ACH_QUEST_END_BOSS,
        ACH_QUEST_ALL_WORLDS,
        ACH_GOLD_TIER_1,
        ACH_GENERATIONS_TIER_1,
        ACH_GENERATIONS_TIER_2,
        ACH_GENERATIONS_TIER_3,
        ACH_GENERATIONS_TIER_4,
        ACH_GENERATIONS_TIER_5
    };

    // definition of current game stats
    public int m_nGenerations = 0;
    /// <summary>
    /// Compared with the fame tiers in CheckAchievementConditions. AndroidPlatform also treats it
    /// as the best leaderboard score and raises it in CheckAndUpdateLeaderboardScore.
    /// </summary>
    public int m_nFame = 0;
    public int m_nGold = 0;
    /// <summary>
    /// The boss, final boss and monument counters each need only 1, so any positive count unlocks
    /// those quest achievements; the worlds counter needs 6.
    /// </summary>
    public int m_nAnyBossKilled = 0;
    public int m_nFinalBossKilled = 0;
    public int m_nMonumentBuilt = 0;
    public int m_nTotalWorldsVisited = 0;
    
    /// <summary>
    /// Set by the first Platform to wake. Later ones destroy themselves, so this keeps pointing at
    /// that first object.
    /// </summary>
    public static Platform Instance {get; set;}


    /// <summary>
    /// One row of the achievement table: the enum id, the name used as the service id
    /// (AndroidPlatform overwrites it with the id from its descriptions), a description, and
    /// whether it is unlocked.
    /// </summary>
    protected class Achievement_t
    {
        public Achievement m_eAchievementID;
        public string m_strName;
        public string m_strDescription;
        public bool m_bAchieved;
        public Achievement_t(Achievement achievementID, string name, string desc)
        {
            m_eAchievementID = achievementID;
            m_strName = name;
            m_strDescription = desc;
            m_bAchieved = false;
        }
    }

	/// <summary>
	/// Rows are listed in enum order, one per member, so m_Achievements[(int)ach] is the row for
	/// ach. Adding an enum member means adding a row at the same position.
	/// </summary>
	protected Achievement_t[] m_Achievements = new Achievement_t[] {
		new Achievement_t(Achievement.ACH_FAME_TIER_1, "Title", "Description"),
		new Achievement_t(Achievement.ACH_FAME_TIER_2, "Title", "Description"),
		new Achievement_t(Achievement.ACH_FAME_TIER_3, "Title", "Description"),
		new Achievement_t(Achievement.ACH_FAME_TIER_4, "Title", "Description"),
		new Achievement_t(Achievement.ACH_FAME_TIER_5, "Title", "Description"),
		new Achievement_t(Achievement.ACH_QUEST_MONUMENT, "Title", "Description"),
		new Achievement_t(Achievement.ACH_QUEST_BOSS, "Title", "Description"),
		new Achievement_t(Achievement.ACH_QUEST_END_BOSS, "Title", "Description"),
		new Achievement_t(Achievement.ACH_QUEST_ALL_WORLDS, "Title", "Description"),
		new Achievement_t(Achievement.ACH_GOLD_TIER_1, "Title", "Description"),
		new Achievement_t(Achievement.ACH_GENERATIONS_TIER_1, "Title", "Description"),
		new Achievement_t(Achievement.ACH_GENERATIONS_TIER_2, "Title", "Description"),
		new Achievement_t(Achievement.ACH_GENERATIONS_TIER_3, "Title", "Description"),
		new Achievement_t(Achievement.ACH_GENERATIONS_TIER_4, "Title", "Description"),
		new Achievement_t(Achievement.ACH_GENERATIONS_TIER_5, "Title", "Description")
	};

	protected virtual void Awake()
	{
        // The first Platform to wake becomes Instance and survives scene loads. A later copy on
        // another object is destroyed, while a repeat Awake on the Instance itself does nothing.
        if(null == Instance)
        {
            Instance = this;                    // Make instance of this manager class
            DontDestroyOnLoad(gameObject);      // Don't destroy the instance on load.
        }
        else
        {
            if(Instance != this)
                Destroy(gameObject);            // Destroy any instances that aren't this
        }
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnEnable()
    {
    }

    /// <summary>
    /// Does nothing here, so in the base class m_bAchieved never changes and the same achievement
    /// qualifies again on every check.
    /// </summary>
    protected virtual void UnlockAchievement(Achievement ach)
    {
    }

    public virtual void CheckAchievementConditions()
    {
        // Call this after changing any stat field. Each unlocked row is skipped, and every
        // still-locked row whose threshold is met goes to UnlockAchievement in table order.
        foreach(Achievement_t ach in m_Achievements)
		{
			if(!ach.m_bAchieved)
			{
				// Look at all achievements, see if condition for unlocking achievement is met
				switch(ach.m_eAchievementID)
				{

					case Achievement.ACH_FAME_TIER_1:
								// Thresholds are inclusive: a fame of exactly 2000 unlocks tier 1,
								// and a fame of 6000 passes tiers 1 and 2 in one call but not tier
								// 3 at 10000.
								if(m_nFame >= 2000)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
                    case Achievement.ACH_FAME_TIER_2:
                                if(m_nFame >= 5000)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
                    case Achievement.ACH_FAME_TIER_3:
                                if(m_nFame >= 10000)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
                    case Achievement.ACH_FAME_TIER_4:
                                if(m_nFame >= 20000)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
                    case Achievement.ACH_FAME_TIER_5:
                                if(m_nFame >= 30000)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
                    case Achievement.ACH_QUEST_MONUMENT:
                                if(m_nMonumentBuilt >= 1)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
                    case Achievement.ACH_QUEST_BOSS:
                                if(m_nAnyBossKilled >= 1)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
                    case Achievement.ACH_QUEST_END_BOSS:
                                if(m_nFinalBossKilled >= 1)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
                    case Achievement.ACH_QUEST_ALL_WORLDS:
                                // Needs at least six worlds visited.
                                if(m_nTotalWorldsVisited >= 6)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
                    case Achievement.ACH_GOLD_TIER_1:
                                if(m_nGold >= 20000)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
                    case Achievement.ACH_GENERATIONS_TIER_1:
                                // The generation tiers start at 5, 10, 20, 30 and 50.
                                if(m_nGenerations >= 5)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
                    case Achievement.ACH_GENERATIONS_TIER_2:
                                if(m_nGenerations >= 10)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
                    case Achievement.ACH_GENERATIONS_TIER_3:
                                if(m_nGenerations >= 20)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
                    case Achievement.ACH_GENERATIONS_TIER_4:
                                if(m_nGenerations >= 30)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
                    case Achievement.ACH_GENERATIONS_TIER_5:
                                if(m_nGenerations >= 50)
                                {
                                    UnlockAchievement(ach.m_eAchievementID);
                                }
                                break;
					default:
						break;
				}
			}
		}
	}

    public virtual void CheckAndUpdateLeaderboardScore(int newScore)
    {

    }

    public virtual bool GetLeaderboard(string lbname)
    {
		// The default answers true without looking up lbname.
		return true;
    }

    public virtual void ShowLeaderboards()
	{
	}

	public virtual void ShowAchievements()
	{
	}
	
    /// <summary>
    /// Empty hook for sending stats to a service.
    /// </summary>
    protected virtual void SetStats()
	{

	}


}
