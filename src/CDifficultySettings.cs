/*
 * Holds the game-wide difficulty mode in static fields and turns it into tuning values: turns till
 * death, operator damage and hit factors, XP and loot factors. The operator factors also depend on
 * whether CLevelInit reports a generated mission, and a separate static flag records a difficulty
 * change during a mission.
 */
using UnityEngine; 

public enum EDiffMode: int
{
	CASUAL,
	/// <summary>
	/// DEFAULT aliases CASUAL, so both are 0 and VETERAN is 1.
	/// </summary>
	DEFAULT = CASUAL,
	VETERAN
}

public class CDifficultySettings : MonoBehaviour 
{

	private static bool s_DiffChangedDuringMission = false;
	
	// used to know the diff mode of the game
	private static EDiffMode s_CurrentDiffMode = EDiffMode.CASUAL;
	
	public static EDiffMode GetCurrentDiffMode()
	{
		return s_CurrentDiffMode;
	}
	public static void SetCurrentDiffMode(EDiffMode newMode)
	{
		s_CurrentDiffMode = newMode;
	}
	
	public static int GetTurnsTillDeath()
	{
		if(s_CurrentDiffMode == EDiffMode.CASUAL)
			return 5;
		
		return 4;
	}
	
	/// <summary>
	/// Any mode other than CASUAL takes the second value, e.g. VETERAN gives 1.2 on a generated
	/// mission and 0.9 elsewhere.
	/// </summary>
	public static float GetOperatorAttackDmgMultiplyFactor()
	{
		if(CLevelInit.IsGeneratedMission())
		{
			if(s_CurrentDiffMode == EDiffMode.CASUAL)
			{return 1.4f;}
			else
			{return 1.2f;}
		}
		
		// easy
		if(s_CurrentDiffMode == EDiffMode.CASUAL)
		{return 1.2f;}
		else
		{return 0.9f;}
		
	}
	public static float GetOperatorHitMultiplyFactor()
	{
		if(CLevelInit.IsGeneratedMission())
		{
			if(s_CurrentDiffMode == EDiffMode.CASUAL)
			{return 0.3f;}
			else
			{return 0.5f;}
		}
		else
		{
			// easy
			if(s_CurrentDiffMode == EDiffMode.CASUAL)
			{return 0.5f;}
			else
			{return 0.8f;}			
		}
	}
	
	public static float GetXPMultiplyFactor()
	{
		if(s_CurrentDiffMode == EDiffMode.CASUAL)
		{return 1.0f;}
		
		// hard, give 3x exp
		return 3.0f;
	}
	
	public static void SetDiffChangedDuringMission(bool changed)
	{
		s_DiffChangedDuringMission = changed;
	}
	
	public static bool HasDiffChangedDuringMission()
	{
		return s_DiffChangedDuringMission;
	}
	
	public static float GetLootFactor()
	{
		if(s_CurrentDiffMode == EDiffMode.CASUAL)
		{return 1.0f;}
		
		// hard, give 3x Loot
		return 3.0f;
	}
}
