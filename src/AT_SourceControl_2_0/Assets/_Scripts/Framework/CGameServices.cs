/*
 * Static front for the game services: each public static call forwards to one shared bridge, which
 * starts as CGameServicesNull so early calls do nothing. The first component to wake with no
 * service installed sets up the Android or Kindle bridge (outside demo builds), initialises it and
 * survives scene loads; later copies remove themselves.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGameServicesAbstraction : MonoBehaviour {
	public List<string> m_SteamLeaderboardNames = new List<string>();
	public bool m_UseKindleCircle;
	
	private static IGameServicesBridge s_Bridge = new CGameServicesNull();
	private static bool s_DefaultServiceInitFailed = false;
	private static CGameServicesAbstraction s_ActiveInstance;
	
	
	private void Awake () {
		// A real bridge is initialised at most once per run: once one is installed, or after Init
		// has failed once, every new component takes the else branch.
		if (GetServicesName() == EGameServicesName.NONE && s_DefaultServiceInitFailed == false) {
			if(CTools.IsDemo() == false) 
			{
					if (m_UseKindleCircle == false) {
						s_Bridge = new CGameServicesAndroid ();
					} else {
						s_Bridge = new CGameServicesKindle ();
					}
			}
			// On failure the null object comes back and the flag stops later components from
			// trying again.
			bool initFailure = s_Bridge.Init () == false;
			
			if (initFailure) {
				s_DefaultServiceInitFailed = true;
				s_Bridge = new CGameServicesNull();
			}
			
			s_ActiveInstance = this;
			DontDestroyOnLoad(this);
		}
		else {
			// Removes only this component, not its GameObject.
			Destroy(this);
		}
	}
	
	
	private void Update () {
		s_Bridge.Update ();
	}
	
	
	/// <summary>
	/// Only the registered instance tears the bridge down, so destroying a duplicate leaves the
	/// live service alone.
	/// </summary>
	private void OnDestroy () {
		if (s_ActiveInstance == this) {
			s_ActiveInstance = null;
			Cleanup ();
		}
	}
	
	
	private void OnApplicationQuit () {
		Cleanup ();
	}
	
	
	private void Cleanup () {
		s_Bridge.Cleanup ();
	}
	
	
	public static EGameServicesName GetServicesName () {
		return s_Bridge.GetServicesName ();
	}
	
	
	public static void LogIn () {
		s_Bridge.LogIn ();
	}
	
	
	public static void LogOut () {
		s_Bridge.LogOut ();
	}
	
	
	public static bool IsLoggedIn () {
		return s_Bridge.IsLoggedIn ();
	}
	
	
	public static string GetLocalPlayerName () {
		return s_Bridge.GetLocalPlayerName ();
	}
	
	
	public static void StoreGameStateToCloud (Dictionary<CCloudStorage.ECloudStorageKeys, string> state) {
		s_Bridge.StoreGameStateToCloud (state);
	}
	
	
	public static Dictionary<CCloudStorage.ECloudStorageKeys, string> RestoreGameStateFromCloud () {
		return s_Bridge.RestoreGameStateFromCloud ();
	}
	
	
	public static void ShowAchievements () {
		s_Bridge.ShowAchievements ();
	}
	
	
	public static void ShowLeaderboards () {
		s_Bridge.ShowLeaderboards ();
	}
	
	
	public static void SetAchievement (string achievementID, bool increment, float percentageIncrement) {
		s_Bridge.SetAchievement (achievementID, increment, percentageIncrement);
	}
	
	
	public static void SubmitLeaderboardTime (string leaderboardId, long timeInMiliseconds) {
		s_Bridge.SubmitLeaderboardTime (leaderboardId, timeInMiliseconds);
	}
	
	
	public static void SubmitLeaderboardScore (string leaderboardId, long score) {
		s_Bridge.SubmitLeaderboardScore (leaderboardId, score);
	}
}
