using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Runs the scripted game events (objectives, dialogs, waking characters, XP spots, the level's control events). Lives on _GeneralManager.
public class CGameEvents : MonoBehaviour
{
	// marks a dialog that runs no game event (CIngameDialog.m_GameEventToRun)
	public static class EEventMarkedData
	{
		public const EGameEvent INVALID = EGameEvent.NONE;
	}

	private static CGameEvents s_Instance = null;
	private static Queue<GameObject> s_CharsToWakeUp = new Queue<GameObject>();
	private static bool s_ExtEventActive = false;

	//--------------------------------------------------------------
	void Awake()
	{
		s_Instance = this;
	}

	public static void ResetStaticVars()
	{
		s_Instance = null;
		s_CharsToWakeUp.Clear();
		s_ExtEventActive = false;
	}

	// an event that takes time (the camera shows the woken character) is running
	public static bool IsExtEventActive()
	{
		return s_ExtEventActive;
	}

	//--------------------------------------------------------------
	public static void ProcessGameEvents(EGameEvent gameEvent, string parameter, GameObject go = null)
	{
		switch (gameEvent)
		{
			case EGameEvent.OBJECTIVE_ACTIVATE:
				CMissionObjective.SetObjectiveActive(parameter, true);
				break;

			case EGameEvent.OBJECTIVE_COMPLETED:
				CMissionObjective.SetObjectiveState(parameter, CMissionObjective.EMissionObjectiveState.COMPLETED);
				break;

			case EGameEvent.SHOW_DIALOG:
				CGUICharIngameTalk.PlayDialog(parameter, go);
				break;

			case EGameEvent.WAKE_UP_CHAR:
				if (go == null && !string.IsNullOrEmpty(parameter))
				{
					go = GameObject.Find("_Characters/" + parameter);
				}
				if (go == null || go.GetComponent<CCharacter>() == null)
				{
					Debug.LogWarning("CGameEvents: no character to wake up (" + parameter + ")");
					break;
				}
				if (s_Instance == null)
				{
					go.GetComponent<CCharacter>().WakeUpChar();
					break;
				}
				bool waking = s_CharsToWakeUp.Count > 0 || s_ExtEventActive;
				s_CharsToWakeUp.Enqueue(go);
				if (!waking)
				{
					s_Instance.StartCoroutine(s_Instance.WakeUpCharsCor());
				}
				break;

			case EGameEvent.ACTIVATE_XP_GAIN_SPOT:
				// a number as the parameter is the XP that the spot gives (CTriggerZone: the spot is its m_ValueStorage)
				int xp;
				if (int.TryParse(parameter, out xp))
				{
					CExperiencePoints.AddTempLevelXP(xp);
					CExperiencePoints.Add(xp);
				}
				else if (go == null && !string.IsNullOrEmpty(parameter))
				{
					go = GameObject.Find(parameter);
				}
				if (go != null)
				{
					go.SetActive(true);
				}
				break;

			case EGameEvent.CONTROL_EVENT:
				CControlEvents.ProcessControlEvents(parameter, -1, false);
				break;
		}
	}

	//--------------------------------------------------------------
	// wakes the queued characters one by one, the camera shows each of them
	private IEnumerator WakeUpCharsCor()
	{
		// the action that woke them (a move's end) ends first: CCharActionManager cuts an action short while an event runs
		CCharacter active = CCharacterManager.GetActiveChar();
		while (active && active.GetActionManagerComponent().ActionRuns())
		{
			yield return 0;
		}
		s_ExtEventActive = true;
		CCameraManager.SetCameraIsFocusing(true);

		while (s_CharsToWakeUp.Count > 0)
		{
			GameObject go = s_CharsToWakeUp.Dequeue();
			if (go == null)
			{
				continue;
			}

			CCameraManager.MoveStrategyCamera(go.transform.position);
			while (CCameraManager.GetStrategyCamera().IsMoving())
			{
				yield return 0;
			}

			go.GetComponent<CCharacter>().WakeUpChar();
			yield return new WaitForSeconds(1.0f);
		}

		CCameraManager.SetCameraIsFocusing(false);
		s_ExtEventActive = false;
	}
}
