/*
 * Ends a mission and produces the debrief text. MissionDone records the result, pays XP and
 * credits, unlocks levels, reports leaderboard time and achievements, plays music and sends
 * analytics events. GetMissionResultText, called after it, reads the stored result and the
 * s_LvlWasUnlockedForGenMissions flag that MissionDone sets. It builds the status, reason, stats
 * and unlock text and stores whether the mission failed in s_MissionFailed. In Scene_0_0 played in
 * EXP_ZONES mode, both methods take a separate path: no credits are paid, and success is judged by
 * XP gained and operators still active.
 */
using UnityEngine;

public class CMissionState : MonoBehaviour
{
	public static bool s_LvlWasUnlockedForGenMissions;
	public static bool s_MissionFailed;
	public static float s_MissionDuration = 0;
	
	/// <summary>
	/// Clears the failure flag, the generated-missions unlock flag and the duration;
	/// ResetMissionData clears only the duration.
	/// </summary>
	public static 
		void ResetStaticVars()
	{
		s_MissionFailed = false;
		s_LvlWasUnlockedForGenMissions = false;
		s_MissionDuration = 0;
	}
	
	public static
		void ResetMissionData()
	{
		s_MissionDuration = 0;
	}
	
	
	public static
		void MissionDone(EMissionDoneResult result)
	{
		CLevelInit.SetMissionDoneState(result);	
		// True only for Scene_0_0 in EXP_ZONES mode; this mode gets XP but no credit payouts
		// below.
		bool fixRescueMission = Application.loadedLevelName.Contains("Scene_0_0")  && 
			CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.EXP_ZONES ;
		CInput.EnableNGUIButtons(true, true);

		// The save is cleared after every mission outside Scene_0_0.
		if (!Application.loadedLevelName.Contains("Scene_0_0"))
		{
			CSaveGame.ClearSave();
		}
		string logEvent = "MissionCompleted";
		// Only these four results count as a win; every other result takes the failure branch.
		if (result == EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE
		    || result == EMissionDoneResult.WON_MAIN_TARGET_KILLED
		        || result == EMissionDoneResult.WON_POSITION_HELD
		    	|| result == EMissionDoneResult.WON_ALL_EXPLOSIVES_DEFUSED)
		{
			CExperiencePoints.Add(CExperiencePoints.GetXPForCompletedObjectives());
			
			if (!fixRescueMission)
			{
				CMissionObjective.AddCreditsForMainObjCompl();
			}
			
			if (!fixRescueMission)
			{
				CMissionObjective.AddCreditsForOptObjCompl();
			}

			int currLvl = CLevelInit.GetCurrLevelIdx();
			int currCamp = CLevelInit.GetCurrCampaignIdx();
			
			SendTimeToLdrboards(currCamp, currLvl);
			
			// Unlocks the next level only up to level 5 and not in the demo; the unlock-state
			// check keeps an existing unlock from being written again.
			if (currLvl < 5 && !CTools.IsDemo() && !CLevelUnlocking.GetLevelUnlockState(currCamp, currLvl + 1))
			{
				CLevelUnlocking.SetLevelUnlockState(currCamp, currLvl + 1, true);
			}
			if (!CTools.IsDemo() && !CLevelUnlocking.GetLevelGenMissionUnlockState(currCamp, currLvl))
			{
				CLevelUnlocking.SetLevelGenMissionUnlockState(currCamp, currLvl, true);
				// GetMissionResultText reads this flag to add the "generated missions unlocked"
				// line, so it is set only on the first win that unlocks them.
				s_LvlWasUnlockedForGenMissions = true;
			}

			if (currLvl == 5)
			{
				if (currCamp == 1)
				{
					CAchievements.AchievementEventActivated(CAchievements.EAchievement.CAMPAIGN_1_FINISHED);
				}
				else if (currCamp == 2)
				{
					CAchievements.AchievementEventActivated(CAchievements.EAchievement.CAMPAIGN_2_FINISHED);
				}
			}

			if (currCamp == 0)
			{
				//bootcamp complete
				if (currLvl == 0 || currLvl == 1)
				{
					CAchievements.AchievementEventActivated(CAchievements.EAchievement.BOOTCAMP_FINISHED);
				}
			}

			// Both fired counters must be zero, so no shots from either side may have been fired
			// during the mission.
			if (CStats.GetIntStatVal(EStats.OPERATORS_TIMES_FIRED) == 0 && CStats.GetIntStatVal(EStats.TERRORISTS_TIMES_FIRED) == 0 )
			{
				CAchievements.AchievementEventActivated(CAchievements.EAchievement.MISSION_DONE_NO_SHOOTING);
			}
			
			CMusic.StopJukebox(2f);
			CMusic.PlayMissionSuccessTrack();
			
		}
		else
		{
			logEvent = "MissionFailed";
			CMusic.StopJukebox(2f);
			CMusic.PlayMissionFailedTrack();
		}

		// Event names follow "GameFlow:Level:<level>:MissionCompleted:Time", with MissionFailed on
		// a loss; the stat value is passed as a float.
		GA.API.Design.NewEvent("GameFlow:Level:" + CTools.GetInternLevelName() + ":" + logEvent + ":Time",(float)CStats.GetIntStatVal(EStats.TIME_PLAYED));
		GA.API.Design.NewEvent("GameFlow:Level:" + CTools.GetInternLevelName() + ":" + logEvent + ":Turns",(float)CStats.GetIntStatVal(EStats.TURNS_PLAYED));
		GA.API.Design.NewEvent("GameFlow:Level:" + CTools.GetInternLevelName() + ":" + logEvent + ":XPGained",(float)CStats.GetXPAcquiredInLvl());
		GA.API.Design.NewEvent("GameFlow:Level:" + CTools.GetInternLevelName() + ":" + logEvent + ":CreditsGained",(float)CStats.GetCreditsAcquiredInLvl());

		CLevelInit.SavePS3WiiURegistry();
	}
	
	private static 
		void SendTimeToLdrboards(int camp, int lvl)
	{
		ELeaderboardName leaderboardName = ELeaderboardName.NOTDEF;
		if (camp == 0)
		{
			//bootcamp times not tracked for leaderboards
		}
		else if (camp == 1)
		{
			// Levels 1–4 map directly; any other level in campaigns 1 and 2 falls to L5. Campaigns
			// other than 1 and 2 leave NOTDEF and report nothing.
			if (lvl == 1)
			{
				leaderboardName = ELeaderboardName.MISSIONTIME_C1_L1;
			}
			else if (lvl == 2)
			{
				leaderboardName = ELeaderboardName.MISSIONTIME_C1_L2;
			}
			else if (lvl == 3)
			{
				leaderboardName = ELeaderboardName.MISSIONTIME_C1_L3;
			}
			else if (lvl == 4)
			{
				leaderboardName = ELeaderboardName.MISSIONTIME_C1_L4;
			}
			else
			{
				leaderboardName = ELeaderboardName.MISSIONTIME_C1_L5;
			}
		}
		else if (camp == 2)
		{
			if (lvl == 1)
			{
				leaderboardName = ELeaderboardName.MISSIONTIME_C2_L1;
			}
			else if (lvl == 2)
			{
				leaderboardName = ELeaderboardName.MISSIONTIME_C2_L2;
			}
			else if (lvl == 3)
			{
				leaderboardName = ELeaderboardName.MISSIONTIME_C2_L3;
			}
			else if (lvl == 4)
			{
				leaderboardName = ELeaderboardName.MISSIONTIME_C2_L4;
			}
			else
			{
				leaderboardName = ELeaderboardName.MISSIONTIME_C2_L5;
			}
		}
		if (leaderboardName != ELeaderboardName.NOTDEF)
		{
			// The time stat is cut to whole units before scaling: 125.9 becomes 125 and is
			// reported as 125000.
			CLeaderboards.ReportTime(leaderboardName, (int)CStats.GetFloatStatVal(CStats.GetStatInternalName(EStats.TIME_PLAYED)) * 1000);
		}
	}
	
	public static string
		GetMissionResultText()
	{
		string resString = string.Empty;
		
		// true here means the mission failed, despite the name.
		bool result = false;
		
		bool fixRescueMission = Application.loadedLevelName.Contains("Scene_0_0") && 
			CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.EXP_ZONES;
		
		result = (CLevelInit.GetMissionDoneState() == EMissionDoneResult.FAIL_OPERATOR_KILLED 
		          || CLevelInit.GetMissionDoneState() == EMissionDoneResult.FAIL_ALL_OPERATORS_INCAPACITATED
		          || CLevelInit.GetMissionDoneState() == EMissionDoneResult.OBJECTIVE_FAILED);
		
		if (fixRescueMission)
		{
			// In the rescue mode the stored result is ignored: the mission fails when no XP was
			// gained or no operator is still active.
			result = (CStats.GetXPAcquiredInLvl() <=0 || !(CCharacterManager.GetActiveOperatorsCount(false) > 0));
		}
		
		resString += CText.GetText("STATS_SITREP") + "\n\n\n" + CText.GetText("STATS_STATUS");
		if (result)
		{
			resString += " " + CText.GetText("STATS_MISSION_FAILED");
			// Analytics events are logged on each call, so calling this twice logs the result
			// twice.
			CAnalytics.LogEvent(EAnalyticsEvent.LEVEL_FAILED, string.Empty, string.Empty);
			CAnalytics.LogEvent(EAnalyticsEvent.LEVEL_FAILED_TIME, 
			                    "Time played", 
			                    CStats.GetStatValInString(EStats.TIME_PLAYED, false));
		}
		else
		{
			resString += " " + CText.GetText("STATS_MISSION_ACCOMPLISHED");
			CAnalytics.LogEvent(EAnalyticsEvent.LEVEL_FINISHED, string.Empty, string.Empty);
			CAnalytics.LogEvent(EAnalyticsEvent.LEVEL_FINISHED_TIME,
			                    "Time played", 
			                    CStats.GetStatValInString(EStats.TIME_PLAYED, false));
		}
				
		if (result)
		{
			if (fixRescueMission)
			{
				//no special reasons for failure in the rescue mission
			}
			else if (CLevelInit.GetMissionDoneState() == EMissionDoneResult.FAIL_OPERATOR_KILLED)
			{
				string name = CCharacterManager.GetFullNameForIdx(
					CCharacterManager.GetOperatorIdxForGO(
					CCharacterManager.GetFirstDeadOperator().gameObject));
				resString += "\n\n" + string.Format(CText.GetText("STATS_REASON_OPERATOR_KILLED"), name);
			}
			else if (CLevelInit.GetMissionDoneState() == EMissionDoneResult.OBJECTIVE_FAILED)
			{
				resString += "\n\n" + CText.GetText("STATS_REASON_ALARM_TRIGGERED");
			}
			else 
			{
				resString += "\n\n" + CText.GetText("STATS_REASON_ALL_INCAP");
			}
		}
		else
		{
			// Because && binds tighter than ||, this is "generated mission" or "Scene_0_0 in
			// EXP_ZONES".
			if (CLevelInit.IsGeneratedMission() ||
				Application.loadedLevelName.Contains("Scene_0_0") && CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.EXP_ZONES)
			{
				resString += string.Empty;
			}
			else
			{
				// The text id is built from the indices: campaign 1, level 3 gives
				// "MISSION_ACCOMPLISHED_1_3".
				resString += "\n\n[000000]" + CText.GetText("MISSION_ACCOMPLISHED_" + 
					CLevelInit.GetCurrCampaignIdx() + "_" + CLevelInit.GetCurrLevelIdx()) + "[-]";
			}
		}
		
		// The format text takes nine values, in order: time, turns, shots, accuracy, kills, hits
		// taken, incapacitations, XP and credits.
		resString += "\n\n" + string.Format(CText.GetText("MISSION_RESUME_STATS"), 
		                                     CStats.GetStatValInString(EStats.TIME_PLAYED, true),
		                                     CStats.GetStatValInString(EStats.TURNS_PLAYED, false),
		                                     CStats.GetStatValInString(EStats.OPERATORS_TIMES_FIRED, false),
		                                     CStats.GetStatValInString(EStats.OPERATORS_ACCURACY, false),
		                                     CStats.GetStatValInString(EStats.OPERATORS_ENEMIES_KILLED_TOTAL, false),
		                                     CStats.GetStatValInString(EStats.OPERATORS_TIMES_HIT, false),
		                                     CStats.GetStatValInString(EStats.OPERATORS_TIMES_INCAPACITATED, false),
		                                     CStats.GetXPAcquiredInLvl(),
		                                     CStats.GetCreditsAcquiredInLvl());
		if (!result)
		{
			if (Application.loadedLevelName.Contains("Scene_0_0"))
			{
				if (CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.BASIC_TUTORIAL)
				{
					if (CTools.IsDemo())
					{
						resString += "\n\n" + CText.GetText("CAMPAIGN_OPNODEAL_UNLOCKED");
					}
					else
					{
						resString += "\n\n" + CText.GetText("CAMPAIGN_OPTEST_UNLOCKED") + "\n" + CText.GetText("CAMPAIGN_OPNODEAL_UNLOCKED");
					}
				}
			}
			else
			{
				//check only after MissionDone was set
				if (Application.loadedLevelName.Contains("Scene_1_5") && !CLevelUnlocking.GetCampaignUnlockState(2))
				{
					resString += "\n\n" + CText.GetText("CAMPAIGN_OPNODEAL_UNLOCKED");
					CLevelUnlocking.SetCampaignUnlockState(2, true);
					CLevelUnlocking.SetLevelUnlockState(2, 1, true);
				}

				if (CLevelInit.GetCurrCampaignIdx() < 3 && s_LvlWasUnlockedForGenMissions)
				{
					resString += "\n\n" + CText.GetText("LEVEL_GENERATED_MISSIONS_UNLOCKED");
				}
			}
		}


		// Stored so that other code can read the outcome after the debrief text is built.
		s_MissionFailed = result;		
		return resString;
	}
	
}
