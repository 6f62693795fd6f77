/*
 * Keeps a local copy of one Steam leaderboard score for the current user and applies relative
 * changes to it. Init asks Steam to find the board by name. When it is found, the user's own entry
 * is downloaded into Value, Confirmed is set and the value is reported through OnValueChanged. Any
 * change queued before confirmation is then uploaded. ChangeLeaderboardScore adds to ChangeAmount
 * and uploads Value + ChangeAmount once confirmed; otherwise it restarts Init. The upload callback
 * commits the new score and clears ChangeAmount only when Steam reports that the score actually
 * changed.
 */
using System;
using Steamworks;
using UnityEngine;

public class Leaderboard
{
	public string Name;

	public bool Confirmed;
	public int Value;
	public int ChangeAmount;

	public Action<int, int> OnValueChanged;
	public SteamLeaderboard_t Handle;
	public CallResult<LeaderboardFindResult_t> LeaderboardFindResult = new CallResult<LeaderboardFindResult_t>();
	public CallResult<LeaderboardScoresDownloaded_t> LeaderboardScoresDownloadResult = new CallResult<LeaderboardScoresDownloaded_t>();
	public CallResult<LeaderboardScoreUploaded_t> LeaderboardScoreUploaded = new CallResult<LeaderboardScoreUploaded_t>();

	public Leaderboard(string name, Action<int, int> onValueChanged)
	{
		Name = name;
		OnValueChanged = onValueChanged;
	}

	public void Init()
	{
		var findHandle = SteamUserStats.FindLeaderboard(Name);
		LeaderboardFindResult.Set(findHandle, OnFindLeaderboard);
	}

	private void OnFindLeaderboard(LeaderboardFindResult_t param, bool bIOFailure)
	{
		if (!bIOFailure && param.m_bLeaderboardFound != 0)
		{
			Handle = param.m_hSteamLeaderboard;
			// A range of 0 to 0 around the user asks only for the user's own entry.
			var downloadHandle = SteamUserStats.DownloadLeaderboardEntries(Handle, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, 0);
			LeaderboardScoresDownloadResult.Set(downloadHandle, OnScoreDownload);
		}
	}

	private void OnScoreDownload(LeaderboardScoresDownloaded_t param, bool bIOFailure)
	{
		if (!bIOFailure)
		{
			LeaderboardEntry_t data;

			// Entry 0 is the user's own; if the user has no entry yet the read fails and the value
			// starts at 0.
			if (SteamUserStats.GetDownloadedLeaderboardEntry(param.m_hSteamLeaderboardEntries, 0, out data, null, 0))
			{
				Value = data.m_nScore;
			}
			else
			{
				Value = 0;
			}

			Confirmed = true;
			Debug.Log($"{Name} score downloaded {Value}");

			OnValueChanged?.Invoke(Value, 0);

			if(ChangeAmount != 0)
			{
				// The amount is copied and zeroed before the call because ChangeLeaderboardScore
				// adds to ChangeAmount; without the reset a queued 5 would be uploaded as 10.
				var amount = ChangeAmount;
				ChangeAmount = 0;
				ChangeLeaderboardScore(amount);
			}
		}
	}

	public void ChangeLeaderboardScore(int amount)
	{
		ChangeAmount += amount;

		if (Confirmed)
		{
			if(ChangeAmount != 0)
			{
				// Force-update writes the sum even if it is lower than the stored score, e.g.
				// Value 100 and ChangeAmount -5 uploads 95.
				var handle = SteamUserStats.UploadLeaderboardScore(Handle, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, Value + ChangeAmount, null, 0);
				LeaderboardScoreUploaded.Set(handle, OnScoreUploaded);
			}
		}
		else
		{
			// While unconfirmed, each call starts a new lookup, and the amount stays accumulated
			// in ChangeAmount until the download callback uploads it.
			Init();
		}
	}

	private void OnScoreUploaded(LeaderboardScoreUploaded_t param, bool bIOFailure)
	{
		if (!bIOFailure && param.m_bSuccess == 1)
		{
			if(param.m_bScoreChanged != 0)
			{
				Debug.Log($"{Name} score change by {ChangeAmount} to {param.m_nScore}");

				// Subscribers get the new score and the delta before Value is overwritten.
				OnValueChanged?.Invoke(param.m_nScore, ChangeAmount);

				Value = param.m_nScore;
				ChangeAmount = 0;
			}
			else
			{
				// ChangeAmount is kept here, so the next change adds to it and uploads the
				// combined total.
				Debug.Log($"{Name} score NOT changed changeAmount: {ChangeAmount} target: {param.m_nScore}");
			}
		}
	}
}
