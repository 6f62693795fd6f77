/*
 * Wraps Steam user stats, achievements and the XP leaderboard behind static helpers. Update polls
 * until Steam is ready, then Init requests the current stats and creates the leaderboard, whose
 * value drives the experience level. When stats for this game arrive, _initialized is set; if the
 * stored VERSION stat is older than SteamWrapper.VERSION, all stats and achievements are reset and
 * the new version is written. The helpers do nothing until _initialized is set, except
 * ResetAllStats. IncrementStat stores stats to Steam only when a value crosses one of the Steps
 * thresholds.
 */
using Steamworks;
using UnityEngine;

public class SteamStatsWrapper : MonoBehaviour {
	/// <summary>
	/// Created in the static initializer, so these handlers stay registered for as long as the type
	/// is loaded.
	/// </summary>
	private static Callback<UserStatsReceived_t> _userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
	private static Callback<UserStatsStored_t> _userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);

	public static Leaderboard XPLeaderboard;

	private static bool _initialized = false;
	private static bool _initializing = false;

	/// <summary>
	/// Thresholds at which IncrementStat pushes stats to Steam.
	/// </summary>
	public static readonly int[] Steps = new int[] { 3, 5, 10, 50, 100 , 250, 300, 500, 1000, 1200, 2400, 2500, 3600, 10000 };

	private static void OnUserStatsReceived(UserStatsReceived_t param) {
		// Callbacks for other game IDs are ignored and leave the flags untouched.
		if (param.m_nGameID == SteamWrapper.GAME_ID) {
			if (param.m_eResult == EResult.k_EResultOK) {
				Debug.Log("Received stats and achievements from Steam");
				_initialized = true;

				// If VERSION cannot be read, no reset happens.
				if (SteamUserStats.GetStat("VERSION", out int version)) {
					if (version < SteamWrapper.VERSION) {
						Debug.Log($"Resetting all stats currentVersion {version} target version {SteamWrapper.VERSION}");
				
                        SteamUserStats.ResetAllStats(bAchievementsToo: true);
						SteamUserStats.SetStat("VERSION", SteamWrapper.VERSION);
					}
				}
			}

			// Both flags are updated whatever the result, so Update does not call Init again after
			// a failed request.
			_initializing = false;
			_initialized = true;
			if (param.m_eResult != EResult.k_EResultOK) {
				Debug.Log($"RequestStats failed {param.m_eResult}");
			}
		}
	}

	private static void OnUserStatsStored(UserStatsStored_t param) {
		if (param.m_eResult != EResult.k_EResultOK) {
			Debug.LogError($"OnUserStatsStored failed: {param.m_eResult}");
		}
	}

	public static void Init() {
		SteamUserStats.RequestCurrentStats();

		XPLeaderboard = new Leaderboard("XP_LEADERBOARD", (current, changed) => {
			// Only the current total is used; the change amount is ignored.
			Game.Current.References.Experience.SetExperienceLevel(current, 0);
		});
		XPLeaderboard.Init();
    }

    private void Update() {
		// _initializing keeps Init from running again on later frames while the stats request is
		// pending.
		if (!_initialized && !_initializing && SteamManager.Initialized) {
			_initializing = true;
			Init();
		}
    }

	public static void SetAchievement(string name)
    {
        if(_initialized)
        {
			SteamUserStats.SetAchievement(name);
        }
    }

    /// <summary>
    /// Example: stat 8, increment 3 crosses the threshold 10, so 11 is set and stored. Stat 10,
    /// increment 3 crosses nothing, so 13 is only set locally. An unreadable stat is left
    /// unchanged.
    /// </summary>
    public static void IncrementStat(string name, int increment, bool applyIfNecessary = true) {
		if(_initialized) {
            if (SteamUserStats.GetStat(name, out int currentValue))
            {
                var stepReached = false;
                for (int i = 0; i < Steps.Length; i++)
                {
                    // A threshold counts only if it lies above the old value and is reached by the
                    // new value; the first hit is enough.
                    if (currentValue < Steps[i] && currentValue + increment >= Steps[i])
                    {
                        stepReached = true;
                        break;
                    }
                }

                currentValue += increment;
                SteamUserStats.SetStat(name, currentValue);
                
                if (applyIfNecessary && stepReached)
                {
                    ApplyStats();
                }
            }    
        }
    }

    /// <summary>
    /// Float version of the same logic; the integer thresholds are compared as floats.
    /// </summary>
    public static void IncrementStat(string name, float increment, bool applyIfNecessary = true)
    {
        if (_initialized)
        {
            if (SteamUserStats.GetStat(name, out float currentValue))
            {
                var stepReached = false;
                for (int i = 0; i < Steps.Length; i++)
                {
                    if (currentValue < Steps[i] && currentValue + increment >= Steps[i])
                    {
                        stepReached = true;
                        break;
                    }
                }

                currentValue += increment;
                SteamUserStats.SetStat(name, currentValue);

                if (applyIfNecessary && stepReached)
                {
                    ApplyStats();
                }
            }
        }
    }

    /// <summary>
    /// Not guarded by _initialized, and it also clears achievements.
    /// </summary>
    public static void ResetAllStats()
    {
        SteamUserStats.ResetAllStats(true);
    }

    /// <summary>
    /// The outcome of StoreStats is reported asynchronously to OnUserStatsStored.
    /// </summary>
    public static void ApplyStats()
    {
        if(_initialized)
        {
            SteamUserStats.StoreStats();
        }
    }

    public static void SetStat(string name, int value)
    {
        if (_initialized)
        {
            SteamUserStats.SetStat(name, value);
        }
    }

    public static void DebugStat(string name)
    {
        if (_initialized)
        {
            if (SteamUserStats.GetStat(name, out int currentValue))
            {
                Debug.Log($"{name}: {currentValue}");
            }
        }
    }

    public static void DebugAllStats()
    {
        if (!_initialized)
            return;

        var stringBuilder = new System.Text.StringBuilder();
        stringBuilder.AppendLine($"{"DUCK_BOMB_DESTROYED"}: {GetStat("DUCK_BOMB_DESTROYED")}");
        stringBuilder.AppendLine($"{"ENEMIE_KILLED"}: {GetStat("ENEMIE_KILLED")}");
        stringBuilder.AppendLine($"{"ONLINE_MATCH_PLAYED"}: {GetStat("ONLINE_MATCH_PLAYED")}");
        stringBuilder.AppendLine($"{"ONLINE_MATCH_WON"}: {GetStat("ONLINE_MATCH_WON")}");
        stringBuilder.AppendLine($"{"DEATH_COUNT"}: {GetStat("DEATH_COUNT")}");
        stringBuilder.AppendLine($"{"KILL_COUNT"}: {GetStat("KILL_COUNT")}");
        stringBuilder.AppendLine($"{"AMMUNITION_COLLECTED"}: {GetStat("AMMUNITION_COLLECTED")}");
        // TOTAL_SLOWMOTION_DURATION is read as a float; the other listed stats are read as ints.
        stringBuilder.AppendLine($"{"TOTAL_SLOWMOTION_DURATION"}: {GetFloatStat("TOTAL_SLOWMOTION_DURATION")}");
        stringBuilder.AppendLine($"{"LOCAL_CHAMPIONSHIPS_PLAYED"}: {GetStat("LOCAL_CHAMPIONSHIPS_PLAYED")}");
        stringBuilder.AppendLine($"{"LOCAL_TOURNAMENTS_PLAYED"}: {GetStat("LOCAL_TOURNAMENTS_PLAYED")}");
        stringBuilder.AppendLine($"{"LOCAL_TEAM_TOURNAMENTS_PLAYED"}: {GetStat("LOCAL_TEAM_TOURNAMENTS_PLAYED")}");
        stringBuilder.AppendLine($"{"LOCAL_TEAM_SINGLEMAP_OR_CHAMPIONSHIP"}: {GetStat("LOCAL_TEAM_SINGLEMAP_OR_CHAMPIONSHIP")}");
        stringBuilder.AppendLine($"{"ONLINE_1v1_WON"}: {GetStat("ONLINE_1v1_WON")}");
        stringBuilder.AppendLine($"{"ONLINE_CHAMPIONSHIPS_WON"}: {GetStat("ONLINE_CHAMPIONSHIPS_WON")}");
        stringBuilder.AppendLine($"{"ROUNDS_PLAYED"}: {GetStat("ROUNDS_PLAYED")}");
        stringBuilder.AppendLine($"{"DUCK_BOMB_DESTROYED"}: {GetStat("DUCK_BOMB_DESTROYED")}");
        stringBuilder.AppendLine($"{"DASH_COUNT"}: {GetStat("DASH_COUNT")}");
        stringBuilder.AppendLine($"{"VERSION"}: {GetStat("VERSION")}");
        Debug.Log(stringBuilder);
    }

    /// <summary>
    /// The success flag of the read is ignored, and the out value is returned as is.
    /// </summary>
    private static int GetStat(string name)
    {
        SteamUserStats.GetStat(name, out int value);
        return value;
    }

    private static float GetFloatStat(string name)
    {
        SteamUserStats.GetStat(name, out float value);
        return value;
    }
}
