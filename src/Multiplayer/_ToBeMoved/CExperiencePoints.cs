/*
 * Tracks experience points: XP gained during a level sits in a static counter that ResetStaticVars
 * clears, while the spendable total is stored per player under "XP_Available". Kills are priced by
 * stat type, and completed objectives are priced separately.
 */
using UnityEngine;

public class CExperiencePoints : MonoBehaviour {
	private static int s_TempLevelXPGain;
	private static int s_XPForMainObjCompleted = 50;
	private static int s_XPForOptObjCompleted = 25;
	
	public static void ResetStaticVars () {
		s_TempLevelXPGain = 0;
	}
	
	
	public static void AddTempLevelXP (int val) {
		// Only the static counter changes; the stored total is untouched until Add is called.
		s_TempLevelXPGain += val;
		
		CGUIFlyOutText.CreateFlyOutText (CCharacterManager.GetActiveChar (), "+" + val + CText.GetText ("EXPERIENCE_POINTS_ABBREV"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);
	}
	
	public static int GetTempLevelXP () {
		return s_TempLevelXPGain;
	}
	
	
	public static void Add (int val) {
		CTools.StoreInt (GetCurrent () + val, "XP_Available", CPlayerID.GetPlayerName ());
	}
	
	
	public static void Set (int val) {
		CTools.StoreInt (val, "XP_Available", CPlayerID.GetPlayerName ());
	}
	
	
	public static int GetCurrent () {
		return CTools.RestoreInt ("XP_Available", 0, CPlayerID.GetPlayerName ());
	}
	
	
	public static void Reset () {
		CTools.StoreInt (0, "XP_Available", CPlayerID.GetPlayerName ());
	}
	
	
	public static int GetXPGain(EStats stat){
		float addabletoXP = 0;
		int baseXP = 5;
		
		switch(stat){
		case EStats.OPERATORS_ENEMIES_KILLED_GRENADE :
			addabletoXP = 1f;
			break;
		case EStats.OPERATORS_ENEMIES_KILLED_KNIFE :
			addabletoXP = 2f;
			break;
		case EStats.OPERATORS_ENEMIES_KILLED_MINE :
			addabletoXP = 3f;
			break;
		case EStats.OPERATORS_ENEMIES_KILLED_SHOT :
			addabletoXP = 1f;
			break;
		default :
			return 0;
		}
		
		// Kill XP is 5 times the stat weight times the difficulty factor, truncated: a mine kill
		// with factor 1.5 gives 22.5, so 22. Stats not listed above give 0.
		int xp = (int)(baseXP * addabletoXP * CDifficultySettings.GetXPMultiplyFactor());
		
		return xp;
	}
	
	
	public static void AddXPAcquiredInLvlToTotalXP () {
		Add (CStats.GetXPAcquiredInLvl () );
        UnityEngine.Debug.Log("ADDED " + GetXPForCompletedObjectives());
	}

    public static int GetXPForCompletedObjectives() {
		// Each optional objective is worth 25, and 50 more is added unless the mission ended in
		// one of the three failure states: two optional objectives on a success give 100.
		int xpVal = CMissionObjective.GetCompletedOptObjCount() * s_XPForOptObjCompleted;

        if (CLevelInit.GetMissionDoneState() != EMissionDoneResult.FAIL &&
            CLevelInit.GetMissionDoneState() != EMissionDoneResult.FAIL_OPERATOR_KILLED &&
            CLevelInit.GetMissionDoneState() != EMissionDoneResult.FAIL_ALL_OPERATORS_INCAPACITATED)
		{
			xpVal += s_XPForMainObjCompleted;
		}
		
		return xpVal;
	}
}
