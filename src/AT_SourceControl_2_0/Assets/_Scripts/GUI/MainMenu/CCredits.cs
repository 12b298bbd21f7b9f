/*
 * Keeps the player's credit balance in per-player storage under the key "Credits", and prices loot
 * boxes and objectives.
 */
using UnityEngine;

public class CCredits : MonoBehaviour {
	private static int s_LootBoxDefaultCreditsVal = 75;
	
	private static int s_MainObjCompletedCreditsVal = 300;
	private static int s_OptObjCompletedCreditsVal = 150;
	
	
	public static void Add (int val) {
		// Read-modify-write of the stored total; a negative val lowers the balance, and nothing
		// here stops it going below zero.
		CTools.StoreInt (GetCurrent () + val, "Credits", CPlayerID.GetPlayerName ());
	}
	
	
	public static void Set (int val) {
		CTools.StoreInt (val, "Credits", CPlayerID.GetPlayerName ());
	}
	
	
	public static int GetCurrent () {
		return CTools.RestoreInt ("Credits", 0, CPlayerID.GetPlayerName ());
	}
	
	
	public static void AddCredsAcquiredInLvlToTotalCreds () {
		Add (CStats.GetCreditsAcquiredInLvl ());
	}
	
	
	public static int GetLootBoxCreditsVal () {		
		int retVal = (int)(s_LootBoxDefaultCreditsVal * CDifficultySettings.GetLootFactor()); //consider difficulty factor
		// Spreads the value by up to 25 percent either way, truncated: with a loot factor of 1, 75
		// becomes a whole number from 56 to 93, which the doubling below can raise to 186.
		retVal = (int)Random.Range( retVal-retVal*0.25f , retVal+retVal*0.25f );
		if(Random.value > 0.8f) // 20% chance
			retVal *= 2;
		
		// "AT_BootcampLootBoxLooted" - LootBox01
		if(Application.loadedLevelName.Contains("Scene_0_0"))
		{
			// In the bootcamp scene the random value is discarded: the first box this player ever
			// loots there gives 50, every later one 5.
			if(CTools.RestoreBool("AT_BootcampLootBoxLooted", false, CPlayerID.GetPlayerName()) == false)
			{
				CTools.StoreBool( true, "AT_BootcampLootBoxLooted", CPlayerID.GetPlayerName() );
				retVal = 50;
			}
			else 
			{
				retVal = 5;
			}
		}		
		
		return retVal;
	}
	
	public static int GetCreditsValForComplMainObj () {
		return s_MainObjCompletedCreditsVal;
	}
	
	public static int GetCreditsValForComplOptObj () {
		return s_OptObjCompletedCreditsVal;
	}
}
