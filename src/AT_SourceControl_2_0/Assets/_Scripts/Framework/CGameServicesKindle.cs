using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Amazon GameCircle implementation of the services bridge, driven by events. Init subscribes to
/// the ready and not-ready events and starts the client. Once the service is ready, the handler
/// subscribes to player, achievement and leaderboard callbacks, then requests the local player,
/// leaderboards and achievement list. Alias and achievement list arrive asynchronously into fields,
/// so the player name and incremental updates are unavailable until then. "Logged in" here just
/// means the service is ready.
/// </summary>
public class CGameServicesKindle : IGameServicesBridge {
    /// <summary>
    /// Player alias set by AliasReceivedHandle; null until that callback fires, and
    /// GetLocalPlayerName returns it as is.
    /// </summary>
    private string m_UserId;
    /// <summary>
    /// Achievement list as downloaded, then kept current locally by SetAchievement; null until
    /// RequestAchievementsSucceeded runs.
    /// </summary>
    private List<AGSAchievement> m_Achievements;


	public bool Init () {
        AGSClient.ServiceReadyEvent += ServiceReadyHandler;
        AGSClient.ServiceNotReadyEvent += ServiceNotReadyHandler;
		AGSClient.Init (true, true, false);

		// Reports success as soon as the client is started; readiness is only known later through
		// the events.
		return true;
	}


	public void Cleanup () {}
	public void Update () {}


	public void LogIn () {
	}


	public void LogOut () {
	}


	public bool IsLoggedIn () {
		return AGSClient.IsServiceReady();
	}


	public string GetLocalPlayerName () {
		return m_UserId;
	}


	public EGameServicesName GetServicesName () {
		return EGameServicesName.KINDLE;
	}


	public void StoreGameStateToCloud (Dictionary<CCloudStorage.ECloudStorageKeys, string> state) {}

	public Dictionary<CCloudStorage.ECloudStorageKeys, string> RestoreGameStateFromCloud () {
		return null;
	}


	public void SetAchievement (string achievementID, bool increment, float percentageIncrement) {
		if(IsLoggedIn() == false)
			return;
		
		// A one-step achievement is set straight to 100 percent progress and does not need the
		// downloaded list.
		if(increment == false)
		{
            AGSAchievementsClient.UpdateAchievementProgress(achievementID, 100f);
        }
		else
		{
			// Incremental updates are dropped, not queued, while the list is missing or lacks the
			// ID.
			if(m_Achievements == null)
				return;
			AGSAchievement achievement = GetAchievementById(achievementID);
			if(achievement == null)
				return;
			// GameCircle takes absolute progress, so the value is built from the locally stored
			// one: MEDIC at 30 receiving a step of 10 is sent as 40. The local copy is then raised
			// by the same amount, so the next call continues from 40 without a new download.
			AGSAchievementsClient.UpdateAchievementProgress(achievementID, achievement.progress + percentageIncrement);
			
			achievement.progress += percentageIncrement;
		}
	}


	public void SubmitLeaderboardTime (string leaderboardId, long timeInMiliseconds) { 
		if(IsLoggedIn() == false)
			return;
		
		// Milliseconds become whole seconds by integer division, dropping the remainder: 65432 ms
		// is submitted as 65.
		AGSLeaderboardsClient.SubmitScore(leaderboardId, timeInMiliseconds/1000);
	}


	public void SubmitLeaderboardScore (string leaderboardId, long score) { 
		if(IsLoggedIn() == false)
			return;
		
		AGSLeaderboardsClient.SubmitScore(leaderboardId, score);
	}


	public void ShowAchievements () {
		AGSAchievementsClient.ShowAchievementsOverlay();
	}


	public void ShowLeaderboards () {
		AGSLeaderboardsClient.ShowLeaderboardsOverlay();
	}
	
	
	private void ServiceNotReadyHandler (string error) {
	}
	
	
	private void ServiceReadyHandler () { 
        AGSPlayerClient.PlayerReceivedEvent += AliasReceivedHandle;
        AGSPlayerClient.PlayerFailedEvent += AliasReceivingFailedHandle;
        
        AGSAchievementsClient.RequestAchievementsSucceededEvent += RequestAchievementsSucceeded;
        AGSAchievementsClient.RequestAchievementsFailedEvent += RequestAchievementsFailed;
        
        AGSAchievementsClient.UpdateAchievementSucceededEvent += UpdateAchievementSucceeded;
        AGSAchievementsClient.UpdateAchievementFailedEvent += UpdateAchievementFailed;	
        
        AGSLeaderboardsClient.RequestLeaderboardsSucceededEvent += RequestLeaderboardsSucceeded;
        AGSLeaderboardsClient.RequestLeaderboardsFailedEvent += RequestLeaderboardsFailed;
        
        AGSLeaderboardsClient.SubmitScoreSucceededEvent += SubmitScoreSucceeded;
        AGSLeaderboardsClient.SubmitScoreFailedEvent += SubmitScoreFailed;

        AGSPlayerClient.RequestLocalPlayer();
        AGSLeaderboardsClient.RequestLeaderboards();
        AGSAchievementsClient.RequestAchievements();
	}
	
	
	#region Callbakcs
	
	// The alias has been received from the connected player.
	void AliasReceivedHandle (AGSPlayer profile) {
        m_UserId = profile.alias;
	}
	
	
	// Retrieving the alias of the connected player has failed or been cancelled.
	void AliasReceivingFailedHandle (String error) {
		Debug.Log ("AliasReceivingFailedHandle: " + error);
	}
	
	
	// This callback is invoked when the achievements are downloaded from GameCircle
	// service and available through AGSAchievement objects in the returned list
	void RequestAchievementsSucceeded (List<AGSAchievement> achievements) {
		m_Achievements = achievements;
	}
	
	
	void RequestAchievementsFailed(String error) {
		Debug.Log ("RequestAchievementsFailed: " + error);
	}
	
	
	// This callback is invoked when the leaderboards are downloaded from GameCircle
	// service and available through AGSLeaderboard objects in the returned list
	void RequestLeaderboardsSucceeded (List<AGSLeaderboard> leaderboards) {}
	
	
	void RequestLeaderboardsFailed (String error) {
		Debug.Log ("RequestLeaderboardsFailed: " + error);
	}
	
	
	void UpdateAchievementSucceeded (String achievementId) {}
	
	
	void UpdateAchievementFailed (String achievementId, String error) {}
	
	
	void SubmitScoreSucceeded (String leaderboardId) {
		Debug.Log ("SubmitScoreSucceeded");
	}
	
	
	void SubmitScoreFailed (String leaderboardId, String error) {
		Debug.Log ("SubmitScoreFailed - " + leaderboardId + ": " + error);
	}
	
    /// <summary>
    /// List.Find returns null when nothing matches; callers must check m_Achievements for null
    /// first, since calling Find on a null list throws.
    /// </summary>
    AGSAchievement GetAchievementById (string id)
    {
        return m_Achievements.Find(a => a.id == id);
    }
	
	#endregion
}
