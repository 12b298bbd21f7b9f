using UnityEngine;

// The basic tutorial's own scripting (on _Gameplay of the boot camp level), for the steps that no action of the squad
// takes (those move CTutorial's stage themselves): the opening dialog and the cover objective (stage 1), once it is over
// the hint, once the hint is read the cover step (stage 2); with Terrorist3 down (stage 5) and Marco hit, his heal; with
// no enemy up and no heal pending, the tutorial is won and opens Operation No Deal (the full game also Operation
// Tempest) and mission 2.
public class CTutorialFlow : MonoBehaviour
{
	private bool m_HintShown = false;

	void Update()
	{
		if (!CTutorial.IsActive() || CLevelInit.GetTimePlayerGotControls() == 0.0f || CGUICharIngameTalk.IsActive() ||
			CLevelInit.GetMissionDoneState() != EMissionDoneResult.NOT_DONE)
		{
			return;
		}

		int stage = CTutorial.GetCurrTutorialStage();
		if (stage == 0)
		{
			CGUICharIngameTalk.PlayDialog("Dlg_Tut1");
			CGameEvents.ProcessGameEvents(EGameEvent.OBJECTIVE_ACTIVATE, "Obj_TakeCover");
			CTutorial.NextTutorialStep();
		}
		else if (stage == 1 && !m_HintShown)
		{
			CGUITutorialHints.ShowTutorialHint("TUT_HINT_COVER", 2);
			m_HintShown = true;
		}
		else if (stage == 1 && !CGUITutorialHints.IsVisible())
		{
			CTutorial.NextTutorialStep();
		}
		else if (stage >= 5)
		{
			CCharData marco = CCharacterManager.GetOperatorForIdx(1).GetCharDataComponent();
			bool healPending = stage == 5 && marco.GetHP() < marco.GetMaxHP();
			if (healPending && !GameObject.Find("_Gameplay/Obj_HealMarco").GetComponent<CMissionObjective>().IsActive())
			{
				CGameEvents.ProcessGameEvents(EGameEvent.OBJECTIVE_ACTIVATE, "Obj_HealMarco");
				CGUITutorialHints.ShowTutorialHint("TUT_HINT_HEAL", 1);
			}
			if (!healPending && CCharacterManager.GetAttackingEnemiesCount(transform.position, float.MaxValue) == 0)
			{
				CGameEvents.ProcessGameEvents(EGameEvent.OBJECTIVE_COMPLETED, "Obj_TerminateEnemies");
				CLevelUnlocking.SetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, true);
				CLevelUnlocking.SetLevelUnlockState(CLevelUnlocking.CAMPAIGN_CLIFF, CTools.IsDemo() ? 4 : 1, true);
				if (!CTools.IsDemo())
				{
					CLevelUnlocking.SetCampaignUnlockState(CLevelUnlocking.CAMPAIGN_BT, true);
					CLevelUnlocking.SetLevelUnlockState(CLevelUnlocking.CAMPAIGN_BT, 1, true);
				}
				CLevelUnlocking.SetLevelUnlockState(0, 2, true);
				CControlEvents.ProcessControlEvents("EndZoneReached", -1, false);
			}
		}
	}
}
