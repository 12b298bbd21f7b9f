/*
 * Persists unlock flags for campaigns, campaign levels and generated missions as per-player
 * booleans through CTools, each keyed by a prefix plus indices and stored under the current player
 * name. InitLevelUnlocking makes sure the boot camp and its first level are open,
 * UnlockAllMissions and SetDemoLockStates write fixed full or demo sets, and the string pair
 * exports a campaign's level flags as space-separated 0/1 tokens and merges them back.
 */
using UnityEngine;

public class CLevelUnlocking : MonoBehaviour
{
	// campaign indices (0 is the boot camp)
	public const int CAMPAIGN_BT = 1;
	public const int CAMPAIGN_CLIFF = 2;

	public static void InitLevelUnlocking()
	{
		// Saves that unlocked campaign 1 but not campaign 2 get campaign 2 and its first level
		// unlocked; afterwards campaign 2 reads true and this branch is skipped.
		if ( GetCampaignUnlockState( 1 ) && !GetCampaignUnlockState(2) )
		{ //migrate campaign unlock states for existing players when adding new campaigns
			SetCampaignUnlockState( 2, true );
			SetLevelUnlockState( 2, 1, true );
		}

		SetCampaignUnlockState( 0, true );
		SetLevelUnlockState( 0, 1, true );
	}

	public static void UnlockAllMissions()
	{
		SetCampaignUnlockState( 0, true ); //training has no missions so lets assume all missions are unlocked
		SetCampaignUnlockState( 1, true );
		SetCampaignUnlockState( 2, true );

		SetLevelUnlockState( 1, 1, true );
		SetLevelUnlockState( 1, 2, true );
		SetLevelUnlockState( 1, 3, true );
		SetLevelUnlockState( 1, 4, true );
		SetLevelUnlockState( 1, 5, true );

		SetLevelUnlockState( 2, 1, true );
		SetLevelUnlockState( 2, 2, true );
		SetLevelUnlockState( 2, 3, true );
		SetLevelUnlockState( 2, 4, true );
		SetLevelUnlockState( 2, 5, true );

		SetLevelGenMissionUnlockState( 1, 1, true );
		SetLevelGenMissionUnlockState( 1, 2, true );
		SetLevelGenMissionUnlockState( 1, 3, true );
		SetLevelGenMissionUnlockState( 1, 4, true );
		SetLevelGenMissionUnlockState( 1, 5, true );

		SetLevelUnlockState(0, 1, true );
		SetLevelUnlockState(0, 2, true); //The Returning
	}

	/// <summary>
	/// Locks both numbered campaigns, levels 1 to 5 of each and campaign 1's generated missions,
	/// leaving only boot camp level 1 open.
	/// </summary>
	public static void SetDemoLockStates()
	{
		SetCampaignUnlockState( 0, true ); //training has no missions so lets assume all missions are unlocked
		SetCampaignUnlockState( 1, false );
		SetCampaignUnlockState( 2, false );

		SetLevelUnlockState( 1, 1, false );
		SetLevelUnlockState( 1, 2, false );
		SetLevelUnlockState( 1, 3, false );
		SetLevelUnlockState( 1, 4, false );
		SetLevelUnlockState( 1, 5, false );

		SetLevelUnlockState( 2, 1, false );
		SetLevelUnlockState( 2, 2, false );
		SetLevelUnlockState( 2, 3, false );
		SetLevelUnlockState( 2, 4, false );
		SetLevelUnlockState( 2, 5, false );

		SetLevelGenMissionUnlockState( 1, 1, false );
		SetLevelGenMissionUnlockState( 1, 2, false );
		SetLevelGenMissionUnlockState( 1, 3, false );
		SetLevelGenMissionUnlockState( 1, 4, false );
		SetLevelGenMissionUnlockState( 1, 5, false );

		SetLevelUnlockState(0, 1, true );
		SetLevelUnlockState(0, 2, false); //The Returning
	}

	public static string GetCampUnlockedMissionsString( int campaignIdx )
	{
		string output = string.Empty;

		// Covers level indices 0 to 4 with a trailing space after each, so with only level 1
		// unlocked the result is "0 1 0 0 0 ".
		for ( int i = 0; i < 5; ++i )
		{
			output += ( GetLevelUnlockState( campaignIdx, i ) ? "1" : "0" ) + " ";
		}

		return output;
	}

	public static void UnlockCampAndMissFromString( int campaignIdx, string unlockedString )
	{
		// The exported trailing space yields a sixth, empty token that the loop ignores; fewer
		// than five tokens makes missions[i] throw IndexOutOfRangeException.
		string[] missions = unlockedString.Split(' ');

		for ( int i = 0; i < 5; ++i )
		{
			// Only ever sets flags to true, so importing merges with stored progress and never
			// relocks a level.
			if ( !GetLevelUnlockState( campaignIdx, i ) && missions[i] == "1" )
			{
				SetLevelUnlockState( campaignIdx, i, true );
			}
		}

		// The campaign counts as unlocked once its level 1 is, whether that came from the string
		// or was stored earlier.
		if ( !GetCampaignUnlockState( campaignIdx ) && GetLevelUnlockState(campaignIdx, 1) )
		{
			SetCampaignUnlockState( campaignIdx, true );
		}
	}

	public static void SetLevelUnlockState( int campaign_idx, int lvl_idx, bool is_unlocked )
	{
		// For campaign 2, level 3 the key is "Prefs_LvlUnlockState_2_3"; campaign and
		// generated-mission flags use their own prefixes.
		CTools.StoreBool( is_unlocked, "Prefs_LvlUnlockState_" + campaign_idx + "_" + lvl_idx, CPlayerID.GetPlayerName() );
	}

	public static bool CanLevelBePlayed( int campaign_idx, int lvl_idx )
	{
		// Reads the same key as GetLevelUnlockState; a level never stored reads as locked.
		bool retVal	= CTools.RestoreBool( "Prefs_LvlUnlockState_" + campaign_idx + "_" + lvl_idx, false, CPlayerID.GetPlayerName() );
		return retVal;
	}

	public static bool GetLevelUnlockState( int campaign_idx, int lvl_idx )
	{
		return CTools.RestoreBool( "Prefs_LvlUnlockState_" + campaign_idx + "_" + lvl_idx, false, CPlayerID.GetPlayerName() );
	}

	public static void SetCampaignUnlockState( int campaign_idx, bool is_unlocked )
	{
		CTools.StoreBool( is_unlocked, "Prefs_CampaignUnlockState_" + campaign_idx, CPlayerID.GetPlayerName() );
	}

	public static bool GetCampaignUnlockState( int campaign_idx )
	{
		return CTools.RestoreBool( "Prefs_CampaignUnlockState_" + campaign_idx, false, CPlayerID.GetPlayerName() );
	}

	public static bool GetLevelGenMissionUnlockState( int campaign_idx, int lvl_idx )
	{
		bool retVal = CTools.RestoreBool( "Prefs_LvlGenMissionUnlockState_" + campaign_idx + "_" + lvl_idx, false, CPlayerID.GetPlayerName() );
		return retVal;
	}

	public static void SetLevelGenMissionUnlockState( int campaign_idx, int lvl_idx, bool is_unlocked )
	{
		CTools.StoreBool( is_unlocked, "Prefs_LvlGenMissionUnlockState_" + campaign_idx + "_" + lvl_idx, CPlayerID.GetPlayerName() );
	}
}
