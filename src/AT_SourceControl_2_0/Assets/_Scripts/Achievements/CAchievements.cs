/*
 * Maps gameplay events to platform achievement reports. A static constructor registers each enum
 * value with the number of steps it takes to complete. It then fills the Google Play ID table with
 * one of two ID sets, chosen by the Android bundle ID. AchievementEventActivated turns an event
 * into the active service's achievement ID plus a per-event percentage. It hands both to
 * CGameServicesAbstraction.SetAchievement, whose bridge decides whether that means an unlock or a
 * progress step.
 */
using UnityEngine;
using System.Collections.Generic;

public class CAchievements : MonoBehaviour {
	/// <summary>
	/// Every value here must be registered in the static constructor and, for Android, given a
	/// Google Play ID, or the dictionary lookups in AchievementEventActivated throw
	/// KeyNotFoundException.
	/// </summary>
	public enum EAchievement {
		//Story
		BOOTCAMP_FINISHED,
		CAMPAIGN_1_FINISHED,
		CAMPAIGN_2_FINISHED,
		MISSION_DONE_NO_SHOOTING,
		MULTIKILL_GRENADE,
		MULTIKILL_MINE,
		MULTIHIT_FLASH,
		MINE_KILL,
		REMOTE_MINE_KILL,
		MEDIC,
		MASTER_MEDIC,
		ASSASSIN,
		MASTER_ASSASSIN,
		KILLER,
		MASTER_KILLER,
		UBER_MASTER_KILLER,
		LOOTER,
		SNIPER_LOVER,
		SHOTGUN_LOVER,
		GRENADE_LOVER,
		HOSTAGES_SAVED_C1L5,
		COMM_DESTROYED_C1L3
	};
	
	
	/// <summary>
	/// Progress record per achievement; only stepsToComplete is read in this class. As a struct
	/// stored in a dictionary, a lookup yields a copy, so any change has to be written back into
	/// s_AchievementDict to persist.
	/// </summary>
	private struct TAchievement {
		public EAchievement achievement;
		public bool completed;
		public int stepsCompleted;
		public int stepsToComplete;
		
		public TAchievement (EAchievement achievement, int stepsToComplete) {
			this.achievement = achievement;
			this.stepsToComplete = stepsToComplete;
			stepsCompleted = 0;
			completed = false;
		}
	}
	
	
	/// <summary>
	/// Keyed by enum value; filled once by the static constructor and only read afterwards.
	/// </summary>
	private static Dictionary<EAchievement, TAchievement> s_AchievementDict = new Dictionary<EAchievement, TAchievement>();
	/// <summary>
	/// Enum value to Google Play achievement ID; which of the two ID sets lands here is fixed when
	/// the static constructor runs.
	/// </summary>
	private static Dictionary<EAchievement, string> s_GooglePlayTranslationIds;
	private static Dictionary<EAchievement, string> s_IOSPlayTranslationIds;
	private static Dictionary<EAchievement, string> s_SteamAchievementStats;

    /// <summary>
    /// Runs once, before the first use of any static member, so CLevelInit.androidBundleId is read
    /// at that moment and a later change to it does not switch the ID set. A step count of 1 means
    /// a single unlock, while larger counts mean one progress step per event.
    /// </summary>
    static CAchievements () {
		AddAchievementToDict (EAchievement.BOOTCAMP_FINISHED, 1);
		AddAchievementToDict (EAchievement.CAMPAIGN_1_FINISHED, 1);
		AddAchievementToDict (EAchievement.CAMPAIGN_2_FINISHED, 1);
		AddAchievementToDict (EAchievement.MISSION_DONE_NO_SHOOTING, 1);
		AddAchievementToDict (EAchievement.MULTIKILL_GRENADE, 1);
		AddAchievementToDict (EAchievement.MULTIKILL_MINE, 1);
		AddAchievementToDict (EAchievement.MULTIHIT_FLASH, 1);
		AddAchievementToDict (EAchievement.MINE_KILL, 5);
		AddAchievementToDict (EAchievement.REMOTE_MINE_KILL, 5);
		AddAchievementToDict (EAchievement.MEDIC, 10);
		AddAchievementToDict (EAchievement.MASTER_MEDIC, 50);
		AddAchievementToDict (EAchievement.ASSASSIN, 10);
		AddAchievementToDict (EAchievement.MASTER_ASSASSIN, 25);
		AddAchievementToDict (EAchievement.KILLER, 25);
		AddAchievementToDict (EAchievement.MASTER_KILLER, 50);
		AddAchievementToDict (EAchievement.UBER_MASTER_KILLER, 100);
		AddAchievementToDict (EAchievement.LOOTER, 15);
		AddAchievementToDict (EAchievement.SNIPER_LOVER, 25);
		AddAchievementToDict (EAchievement.SHOTGUN_LOVER, 25);
		AddAchievementToDict (EAchievement.GRENADE_LOVER, 25);
		AddAchievementToDict (EAchievement.HOSTAGES_SAVED_C1L5, 1);
		AddAchievementToDict (EAchievement.COMM_DESTROYED_C1L3, 1);	
		
		s_GooglePlayTranslationIds = new Dictionary<EAchievement, string>();
		s_IOSPlayTranslationIds = new Dictionary<EAchievement, string>();
		
		//Story Mode Achievement ID's
		if(CLevelInit.androidBundleId == "com.telvirix.at")
		{
			// These IDs are used only when the Android bundle ID equals this exact value; any
			// other bundle ID gets the second set below.
			s_GooglePlayTranslationIds.Add (EAchievement.BOOTCAMP_FINISHED, "CgkI_LTc8c4JEAIQAg");
			s_GooglePlayTranslationIds.Add (EAchievement.CAMPAIGN_1_FINISHED, "CgkI_LTc8c4JEAIQAw");
			s_GooglePlayTranslationIds.Add (EAchievement.CAMPAIGN_2_FINISHED, "CgkI_LTc8c4JEAIQBA");
			s_GooglePlayTranslationIds.Add (EAchievement.MISSION_DONE_NO_SHOOTING, "CgkI_LTc8c4JEAIQBQ");
			s_GooglePlayTranslationIds.Add (EAchievement.MULTIKILL_GRENADE, "CgkI_LTc8c4JEAIQBg");
			s_GooglePlayTranslationIds.Add (EAchievement.MULTIKILL_MINE, "CgkI_LTc8c4JEAIQBw");
			s_GooglePlayTranslationIds.Add (EAchievement.MULTIHIT_FLASH, "CgkI_LTc8c4JEAIQCA");
			s_GooglePlayTranslationIds.Add (EAchievement.MINE_KILL, "CgkI_LTc8c4JEAIQCQ");
			s_GooglePlayTranslationIds.Add (EAchievement.REMOTE_MINE_KILL, "CgkI_LTc8c4JEAIQCg");
			s_GooglePlayTranslationIds.Add (EAchievement.MEDIC, "CgkI_LTc8c4JEAIQCw");
			s_GooglePlayTranslationIds.Add (EAchievement.MASTER_MEDIC, "CgkI_LTc8c4JEAIQDA");
			s_GooglePlayTranslationIds.Add (EAchievement.ASSASSIN, "CgkI_LTc8c4JEAIQDQ");
			s_GooglePlayTranslationIds.Add (EAchievement.MASTER_ASSASSIN, "CgkI_LTc8c4JEAIQDg");
			s_GooglePlayTranslationIds.Add (EAchievement.KILLER, "CgkI_LTc8c4JEAIQFQ");
			s_GooglePlayTranslationIds.Add (EAchievement.MASTER_KILLER, "CgkI_LTc8c4JEAIQFg");
			s_GooglePlayTranslationIds.Add (EAchievement.UBER_MASTER_KILLER, "CgkI_LTc8c4JEAIQFw");
			s_GooglePlayTranslationIds.Add (EAchievement.LOOTER, "CgkI_LTc8c4JEAIQDw");
			s_GooglePlayTranslationIds.Add (EAchievement.SNIPER_LOVER, "CgkI_LTc8c4JEAIQEA");
			s_GooglePlayTranslationIds.Add (EAchievement.SHOTGUN_LOVER, "CgkI_LTc8c4JEAIQEQ");
			s_GooglePlayTranslationIds.Add (EAchievement.GRENADE_LOVER, "CgkI_LTc8c4JEAIQEg");
			s_GooglePlayTranslationIds.Add (EAchievement.HOSTAGES_SAVED_C1L5, "CgkI_LTc8c4JEAIQEw");
			s_GooglePlayTranslationIds.Add (EAchievement.COMM_DESTROYED_C1L3, "CgkI_LTc8c4JEAIQFA");	
		}
		else
		{
			// Second ID set, covering the same 22 achievements as the first.
			s_GooglePlayTranslationIds.Add (EAchievement.BOOTCAMP_FINISHED, "CgkI5aDe1YoDEAIQAg");
			s_GooglePlayTranslationIds.Add (EAchievement.CAMPAIGN_1_FINISHED, "CgkI5aDe1YoDEAIQAw");
			s_GooglePlayTranslationIds.Add (EAchievement.CAMPAIGN_2_FINISHED, "CgkI5aDe1YoDEAIQBA");
			s_GooglePlayTranslationIds.Add (EAchievement.MISSION_DONE_NO_SHOOTING, "CgkI5aDe1YoDEAIQBQ");
			s_GooglePlayTranslationIds.Add (EAchievement.MULTIKILL_GRENADE, "CgkI5aDe1YoDEAIQBg");
			s_GooglePlayTranslationIds.Add (EAchievement.MULTIKILL_MINE, "CgkI5aDe1YoDEAIQBw");
			s_GooglePlayTranslationIds.Add (EAchievement.MULTIHIT_FLASH, "CgkI5aDe1YoDEAIQCA");
			s_GooglePlayTranslationIds.Add (EAchievement.MINE_KILL, "CgkI5aDe1YoDEAIQCQ");
			s_GooglePlayTranslationIds.Add (EAchievement.REMOTE_MINE_KILL, "CgkI5aDe1YoDEAIQCg");
			s_GooglePlayTranslationIds.Add (EAchievement.MEDIC, "CgkI5aDe1YoDEAIQCw");
			s_GooglePlayTranslationIds.Add (EAchievement.MASTER_MEDIC, "CgkI5aDe1YoDEAIQDA");
			s_GooglePlayTranslationIds.Add (EAchievement.ASSASSIN, "CgkI5aDe1YoDEAIQDQ");
			s_GooglePlayTranslationIds.Add (EAchievement.MASTER_ASSASSIN, "CgkI5aDe1YoDEAIQDg");
			s_GooglePlayTranslationIds.Add (EAchievement.KILLER, "CgkI5aDe1YoDEAIQGA");
			s_GooglePlayTranslationIds.Add (EAchievement.MASTER_KILLER, "CgkI5aDe1YoDEAIQGQ");
			s_GooglePlayTranslationIds.Add (EAchievement.UBER_MASTER_KILLER, "CgkI5aDe1YoDEAIQGg");
			s_GooglePlayTranslationIds.Add (EAchievement.LOOTER, "CgkI5aDe1YoDEAIQEg");
			s_GooglePlayTranslationIds.Add (EAchievement.SNIPER_LOVER, "CgkI5aDe1YoDEAIQEw");
			s_GooglePlayTranslationIds.Add (EAchievement.SHOTGUN_LOVER, "CgkI5aDe1YoDEAIQFA");
			s_GooglePlayTranslationIds.Add (EAchievement.GRENADE_LOVER, "CgkI5aDe1YoDEAIQFQ");
			s_GooglePlayTranslationIds.Add (EAchievement.HOSTAGES_SAVED_C1L5, "CgkI5aDe1YoDEAIQFg");
			s_GooglePlayTranslationIds.Add (EAchievement.COMM_DESTROYED_C1L3, "CgkI5aDe1YoDEAIQFw");
		}
	}
	
	
	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so registering the same achievement twice makes
	/// the static constructor fail, and every later use of the class then throws
	/// TypeInitializationException.
	/// </summary>
	private static void AddAchievementToDict (EAchievement achievement, int stepsCount) {
		s_AchievementDict.Add (achievement, new TAchievement (achievement, stepsCount));
	}
	
	
	public static void AchievementEventActivated (EAchievement achievement) {
		TAchievement ach = s_AchievementDict[achievement];
		
		// Only multi-step achievements are reported as increments, and each event is worth one
		// step's share of 100: MEDIC with 10 steps gives increment true and 10, BOOTCAMP_FINISHED
		// with 1 step gives false and 100.
		bool increment = ach.stepsToComplete > 1;
		float incrementPercentage = 1.0f / ach.stepsToComplete;
		
		// The enum name, for example "MEDIC", stays the ID for every service other than Android
		// and iOS, so the Kindle bridge receives it unchanged.
		string achID = achievement.ToString();
		if (CGameServicesAbstraction.GetServicesName() == EGameServicesName.ANDROID) {
			achID = s_GooglePlayTranslationIds[achievement];
		} else if (CGameServicesAbstraction.GetServicesName() == EGameServicesName.IOS) {
			achID = s_IOSPlayTranslationIds[achievement];
		}
		
		CGameServicesAbstraction.SetAchievement (achID, increment, incrementPercentage * 100);
	}

}
