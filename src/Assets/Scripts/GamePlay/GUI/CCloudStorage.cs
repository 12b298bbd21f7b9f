using UnityEngine;
using System.Collections.Generic;

public class CCloudStorage : MonoBehaviour {
	
	//the list of the cloud storage contents in sync with the storage keys
	private static Dictionary<ECloudStorageKeys, string> s_GameStateDict = new Dictionary<ECloudStorageKeys, string>();
	
	public enum ECloudStorageKeys{
		TOTAL_CREDITS,
		TOTAL_XP,	
		CHAR_1_SKILL_VALUES,
		CHAR_2_SKILL_VALUES,
		CHAR_3_SKILL_VALUES,
		CHAR_4_SKILL_VALUES,
		ITEMS_BOUGHT,
		CAMPAIGN_0_MISSIONS_UNLOCKED,
		CAMPAIGN_1_MISSIONS_UNLOCKED,
		CAMPAIGN_2_MISSIONS_UNLOCKED,
		ACHIEVEMENTS_PROGRESS
	};
	
	//Helpers to construct every data element for completeness
	private static string[] 	s_InternalTeamNames	= new string[4] {"IAN", "MARCO", "STAN", "DEREK"};
		

	//Stores all S data relevant to the cloud to an in memory buffer in form of strings
	public static void StoreDataToCloud(){
		// Clear is required because Dictionary.Add throws on a key that already exists.
		s_GameStateDict.Clear();
		s_GameStateDict.Add(ECloudStorageKeys.TOTAL_CREDITS, CCredits.GetCurrent().ToString());
		s_GameStateDict.Add(ECloudStorageKeys.TOTAL_XP, CExperiencePoints.GetCurrent().ToString());
		s_GameStateDict.Add(ECloudStorageKeys.CHAR_1_SKILL_VALUES, CCharSkills.GetSkillsInString(s_InternalTeamNames[0]));
		s_GameStateDict.Add(ECloudStorageKeys.CHAR_2_SKILL_VALUES, CCharSkills.GetSkillsInString(s_InternalTeamNames[1]));
		s_GameStateDict.Add(ECloudStorageKeys.CHAR_3_SKILL_VALUES, CCharSkills.GetSkillsInString(s_InternalTeamNames[2]));
		s_GameStateDict.Add(ECloudStorageKeys.CHAR_4_SKILL_VALUES, CCharSkills.GetSkillsInString(s_InternalTeamNames[3]));
		
		s_GameStateDict.Add(ECloudStorageKeys.CAMPAIGN_0_MISSIONS_UNLOCKED, CLevelUnlocking.GetCampUnlockedMissionsString(0));
		s_GameStateDict.Add(ECloudStorageKeys.CAMPAIGN_1_MISSIONS_UNLOCKED, CLevelUnlocking.GetCampUnlockedMissionsString(1));
		s_GameStateDict.Add(ECloudStorageKeys.CAMPAIGN_2_MISSIONS_UNLOCKED, CLevelUnlocking.GetCampUnlockedMissionsString(2));
		
		// ACHIEVEMENTS_PROGRESS is not put in this dictionary. It is saved separately through slot
		// 10, which matches its enum ordinal.
		s_GameStateDict.Add(ECloudStorageKeys.ITEMS_BOUGHT, CArmory.GetBoughtItemsCountInString());
		
		CGameServicesAbstraction.StoreGameStateToCloud(s_GameStateDict);
	}
	
	//Restores all game data from the most recent data on the server
	public static void RestoreDataFromCloud(){
		s_GameStateDict = CGameServicesAbstraction.RestoreGameStateFromCloud();

		// On null, nothing local is touched, so the current state stays as it was.
		if(s_GameStateDict == null){  //data load failed so go back to previous savegame
			return;
		}
		
		// Every key must be present and the numbers must parse. Otherwise an exception stops the
		// restore partway, and the values already set stay applied.
		CCredits.Set(int.Parse(s_GameStateDict[ECloudStorageKeys.TOTAL_CREDITS]));
		CExperiencePoints.Set(int.Parse(s_GameStateDict[ECloudStorageKeys.TOTAL_XP]));
		
		CCharSkills.RestoreSkillsFromString(s_InternalTeamNames[0], s_GameStateDict[ECloudStorageKeys.CHAR_1_SKILL_VALUES]);
		CCharSkills.RestoreSkillsFromString(s_InternalTeamNames[1], s_GameStateDict[ECloudStorageKeys.CHAR_2_SKILL_VALUES]);
		CCharSkills.RestoreSkillsFromString(s_InternalTeamNames[2], s_GameStateDict[ECloudStorageKeys.CHAR_3_SKILL_VALUES]);
		CCharSkills.RestoreSkillsFromString(s_InternalTeamNames[3], s_GameStateDict[ECloudStorageKeys.CHAR_4_SKILL_VALUES]);
		
		CLevelUnlocking.UnlockCampAndMissFromString(0, s_GameStateDict[ECloudStorageKeys.CAMPAIGN_0_MISSIONS_UNLOCKED]);
		CLevelUnlocking.UnlockCampAndMissFromString(1, s_GameStateDict[ECloudStorageKeys.CAMPAIGN_1_MISSIONS_UNLOCKED]);
		CLevelUnlocking.UnlockCampAndMissFromString(2, s_GameStateDict[ECloudStorageKeys.CAMPAIGN_2_MISSIONS_UNLOCKED]);
		
		CArmory.RestoreBoughtItemsFromString(s_GameStateDict[ECloudStorageKeys.ITEMS_BOUGHT]);		
	}
	
	//Does the raw loading and parsing of the achievements progress
	public static List<int> GetAchievementProgress(){
		List<int> result = new List<int>();
		
		PlayGameServices.loadCloudDataForKey(10, true);
		string resultStr = PlayGameServices.stateDataForKey(10);
		// Each character is one entry and must be a digit 0-9. A non-digit makes int.Parse throw,
		// and an empty string gives an empty list.
		for(int i = 0; i < resultStr.Length; i++) {
			result.Add(int.Parse(resultStr[i].ToString()));
		}
		
		return result;
	}
	
	//Does the raw saving of the achievements progress
	public static void StoreAchievementProgress(List<int> list){
		string achiStr = string.Empty;
		// Values are concatenated with no separator, so only 0-9 survive a reload. For example,
		// [1,12] is written as "112" and read back as [1,1,2].
		foreach(int x in list){
			achiStr += x.ToString();
		}
		
		PlayGameServices.setStateData(achiStr, 10);
	}
	
}
