/*
 * Null-object bridge used before a real service is installed, in demo builds and after a failed
 * init: every call does nothing, reports not signed in, and returns an empty name and null cloud
 * state.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGameServicesNull : IGameServicesBridge {
	public bool Init () { return true; }
	public void Cleanup () {}
	public void Update () {}
	
	public void LogIn () { }
	public void LogOut () {}
	public bool IsLoggedIn () { 
		return false;
	}
	public string GetLocalPlayerName () {
		return string.Empty;
	}
	
	public EGameServicesName GetServicesName () {
		// Returning NONE is what lets CGameServicesAbstraction.Awake install a real bridge.
		return EGameServicesName.NONE;
	}
	
	public void StoreGameStateToCloud (Dictionary<CCloudStorage.ECloudStorageKeys, string> state) {}
	
	public Dictionary<CCloudStorage.ECloudStorageKeys, string> RestoreGameStateFromCloud () {
		return null;
	}
	
	public void SetAchievement (string achievementID, bool increment, float percentageIncrement) {}
	
	public void SubmitLeaderboardTime (string leaderboardId, long timeInMiliseconds) {}
	
	public void SubmitLeaderboardScore (string leaderboardId, long score) {}
	
	public void ShowAchievements () {}
	
	public void ShowLeaderboards () {}
}
