/*
 * Execute copies each value whose paired Change flag is set into the current play round settings
 * and leaves the rest as they were. One component can therefore alter just a chosen subset of
 * options. The flags are independent of each other, and with no flag set Execute changes nothing.
 */
using System;
using UnityEngine;
using Quantum.Retimed.Assets;

public class ChangeRoundSettings : MonoBehaviour
{
	public Boolean   ChangeLevelMode;
	public LevelMode LevelMode;

	public Boolean  ChangeTeamMode;
	public TeamMode TeamMode;

	public Boolean   ChangeRoundMode;
	public RoundMode RoundMode;

	public Boolean ChangeOnlineMatchmaking;
	public Boolean OnlineMatchmaking;

	public Boolean ChangeSearchingForOnlineMatchmaking;
	public Boolean SearchingForOnlineMatchmaking;

	public Boolean ChangeTournamentRules;
	public Boolean TournamentRules;

	public Boolean ChangeBOxTargetRoundWins;
	public Int32 BOxTargetRoundWins;
	
	public Boolean ChangeStoryModeDifficulty;
	public Int32 StoryModeDifficulty;

	public void Execute()
	{
		// The fields are written on the settings fetched from Game.Current. Unchecked flags leave
		// that settings' current values in place.
		RoundSettings settings = Game.Current.PlayRoundSettings;

		if (ChangeLevelMode)
		{
			settings.LevelMode = LevelMode;
		}
		
		if (ChangeTeamMode)
		{
			settings.TeamMode = TeamMode;
		}
		
		if (ChangeRoundMode)
		{
			settings.RoundMode = RoundMode;
		}
		
		if (ChangeOnlineMatchmaking)
		{
			settings.OnlineMatchmaking = OnlineMatchmaking;
		}
		
		if (ChangeTournamentRules)
		{
			settings.TournamentRules = TournamentRules;
		}
		
		if (ChangeBOxTargetRoundWins)
		{
			settings.BOxTargetRoundWins = BOxTargetRoundWins;
		}
		
		if (ChangeStoryModeDifficulty)
		{
			settings.StoryModeDifficulty = StoryModeDifficulty;
		}
		
		if (ChangeSearchingForOnlineMatchmaking)
		{
			settings.SearchingForOnlineMatchmaking = SearchingForOnlineMatchmaking;
		}
	}
}
