/*
 * Google Play Games implementation of the services bridge. Init picks one of two client IDs by the
 * Android bundle ID and always reports success. Achievement and score submissions happen only
 * while signed in, cloud storage does nothing, and restore returns null.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGameServicesAndroid : IGameServicesBridge {
	public bool Init () {
		if(CLevelInit.androidBundleId == "com.telvirix.at")
		{
			PlayGameServices.init("YOUR_PLAY_GAMES_APP_ID_1.apps.googleusercontent.com", true, true, true);
		}
		else
			PlayGameServices.init("YOUR_PLAY_GAMES_APP_ID_2.apps.googleusercontent.com", true, true, true);
		
		return true;
	}
	
	
	public void Cleanup () {}
	public void Update () {}
	
	
	public void LogIn () { 
		PlayGameServices.authenticate();
	}
	
	
	public void LogOut () {
		PlayGameServices.signOut();
	}
	
	
	public bool IsLoggedIn () { 
		return PlayGameServices.isSignedIn();
	}
	
	
	public string GetLocalPlayerName () {
		return PlayGameServices.getLocalPlayerInfo().name;
	}
	
	
	public EGameServicesName GetServicesName () {
		return EGameServicesName.ANDROID;
	}
	
	
	public void StoreGameStateToCloud (Dictionary<CCloudStorage.ECloudStorageKeys, string> state) {}
	
	public Dictionary<CCloudStorage.ECloudStorageKeys, string> RestoreGameStateFromCloud () {
		return null;
	}
	
	
	/// <summary>
	/// percentageIncrement is not used here: each call advances an incremental achievement by
	/// exactly one step of whatever step count Google Play holds for that ID.
	/// </summary>
	public void SetAchievement (string achievementID, bool increment, float percentageIncrement) {
		if (PlayGameServices.isSignedIn ()) {
			
			if (increment) {
				PlayGameServices.incrementAchievement (achievementID, 1);
				
			} else {				
				PlayGameServices.unlockAchievement (achievementID, true);
			}
		}
	}
	
	
	public void SubmitLeaderboardTime (string leaderboardId, long timeInMiliseconds) { 
		if (PlayGameServices.isSignedIn ()) {
			// The raw millisecond value is submitted; unlike the Kindle bridge, no conversion to
			// seconds happens here.
			PlayGameServices.submitScore(leaderboardId, timeInMiliseconds);
		}
	}
	
	
	public void SubmitLeaderboardScore (string leaderboardId, long score) { 
		if (PlayGameServices.isSignedIn ()) {
			PlayGameServices.submitScore(leaderboardId, score);
		}
	}
	
	
	public void ShowAchievements () {
		PlayGameServices.showAchievements();
	}
	
	
	public void ShowLeaderboards () {
		PlayGameServices.showLeaderboards();
	}
}
