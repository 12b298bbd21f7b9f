/*
 * Sets the contract every platform bridge fulfils: Init reports success as a bool and Cleanup
 * releases it, game state goes to and from the cloud as one string per storage key, and
 * leaderboards take either a time in milliseconds or a plain score.
 */
using System.Collections.Generic;

// one platform's game services (sign-in, achievements, leaderboards, cloud), held by CGameServicesAbstraction
public interface IGameServicesBridge {
	bool Init ();
	void Cleanup ();
	void Update ();

	void LogIn ();
	void LogOut ();
	bool IsLoggedIn ();
	string GetLocalPlayerName ();
	EGameServicesName GetServicesName ();

	void StoreGameStateToCloud (Dictionary<CCloudStorage.ECloudStorageKeys, string> state);
	Dictionary<CCloudStorage.ECloudStorageKeys, string> RestoreGameStateFromCloud ();

	void SetAchievement (string achievementID, bool increment, float percentageIncrement);
	void SubmitLeaderboardTime (string leaderboardId, long timeInMiliseconds);
	void SubmitLeaderboardScore (string leaderboardId, long score);
	void ShowAchievements ();
	void ShowLeaderboards ();
}
