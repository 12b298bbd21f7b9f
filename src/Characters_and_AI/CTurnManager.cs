/*
 * Keeps the turn state in static fields and uses the instance registered in Awake to run
 * coroutines. EndTurn starts EndTurnCor, which runs the player's turn-end trigger, puts operators
 * with AP on overwatch, refills the terrorists' AP, and waits for CComputerBrain.ProcessTurn and
 * then for operator actions and interrupts to finish. StartPlayerTurn then advances the counter
 * and readies the operators. s_TurnEnding stays set for the whole coroutine, so further EndTurn
 * calls do nothing until it is done. ResetStatVars restores every static field to its start value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Turn state machine: free mode / turn mode, player's turn, enemy's turn (CComputerBrain), interrupts, turn counter.
public class CTurnManager : MonoBehaviour
{
    /// <summary>
    /// Set by the latest Awake; while it is null EndTurn does nothing.
    /// </summary>
    private static CTurnManager s_Instance = null;

    private static ETurnState s_CurrState = ETurnState.WAITING_FOR_PLR_ACTION;
    private static bool s_TurnModeActive = false;
    private static bool s_TurnInterrupted = false;
    private static bool s_ActionCamLockedByInterrupt = false;
    private static bool s_TurnEnding = false;
    /// <summary>
    /// Starts at 1 and rises by one in each StartPlayerTurn.
    /// </summary>
    private static int s_CurrentTurn = 1;
    /// <summary>
    /// Not cleared at turn end, so the same trigger is checked at every later turn end until it is
    /// replaced or reset.
    /// </summary>
    private static CEventTrigger s_EventTrigToRunAtOpTurnEnd = null;

    //-------------------------------------------------------------------------
    void Awake()
    {
        s_Instance = this;
    }

    public static void ResetStatVars()
    {
        s_Instance = null;
        s_CurrState = ETurnState.WAITING_FOR_PLR_ACTION;
        s_TurnModeActive = false;
        s_TurnInterrupted = false;
        s_ActionCamLockedByInterrupt = false;
        s_TurnEnding = false;
        s_CurrentTurn = 1;
        s_EventTrigToRunAtOpTurnEnd = null;
    }

    //-------------------------------------------------------------------------
    public static ETurnState GetCurrState()
    {
        return s_CurrState;
    }

    public static void InitTurnState(ETurnState state)
    {
        s_CurrState = state;
    }

    public static int GetCurrentTurn()
    {
        return s_CurrentTurn;
    }

    public static void SetCurrentTurn(int turn)
    {
        s_CurrentTurn = turn;
    }

    public static bool IsTurnModeActive()
    {
        return s_TurnModeActive;
    }

    public static bool IsTurnInterrupted()
    {
        return s_TurnInterrupted;
    }

    public static bool IsActionCameraLockedByInterrupt()
    {
        return s_ActionCamLockedByInterrupt;
    }

    // in free mode, enemies coming into sight switch the turn mode on
    public static bool VisibleEnemiesEnableTurnMode()
    {
        return !s_TurnModeActive && CLevelInit.IsLevelReadyToRun() && CLevelInit.GetMissionDoneState() == EMissionDoneResult.NOT_DONE;
    }

    public static void SetEventTrigToRunAtOpTurnEnd(CEventTrigger trigger)
    {
        s_EventTrigToRunAtOpTurnEnd = trigger;
    }

    //-------------------------------------------------------------------------
    public static void EnableTurnMode(bool enable, bool announce)
    {
        // Both switching on and switching off clear any interrupt.
        s_TurnModeActive = enable;
        s_TurnInterrupted = false;
        s_ActionCamLockedByInterrupt = false;

        if (enable == false)
        {
            // free mode: every operator may act again
            ResetOperatorsAP();
            CCharacterManager.ResetSpecialStates(ECharType.OPERATOR);
        }
        else if (announce)
        {
            CGUIEndTurn.ShowTurnAnnouncement(true);
        }

        CGUIHUD.RefreshOperatorButtons();
    }

    public static void EnableInterruptMode(bool enable)
    {
        s_TurnInterrupted = enable;
        s_ActionCamLockedByInterrupt = enable;
    }

    // ends the player's turn once no operator has AP left
    public static void CheckForTurnAutoEnd()
    {
        // Acts only in turn mode, without an interrupt, while waiting for the player, and once no
        // operator has AP left.
        if (s_TurnModeActive && !s_TurnInterrupted && s_CurrState == ETurnState.WAITING_FOR_PLR_ACTION &&
            CCharacterManager.GetOperatorsWithAPCount() == 0)
        {
            EndTurn(false, 0f);
        }
    }

    public static void EndTurn(bool forced = false, float delay = 0f)
    {
        if (!s_TurnModeActive || s_TurnEnding || s_Instance == null)
        {
            return;
        }

        // forced skips the interrupt and state checks but not the guards above, so a turn end that
        // is already running is not started twice.
        if (!forced && (s_TurnInterrupted || s_CurrState != ETurnState.WAITING_FOR_PLR_ACTION))
        {
            return;
        }

        // Set before the coroutine starts, so a second call in the same frame already returns.
        s_TurnEnding = true;
        s_Instance.StartCoroutine(s_Instance.EndTurnCor(delay));
    }

    //-------------------------------------------------------------------------
    private IEnumerator EndTurnCor(float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        // player's turn ends
        if (s_EventTrigToRunAtOpTurnEnd)
        {
            s_EventTrigToRunAtOpTurnEnd.CheckTriggerState();
        }

        CCharacter activeChar = CCharacterManager.GetActiveChar();
        if (activeChar)
        {
            CCharWalkRange.Hide(activeChar);
        }

        // Switched before the overwatch step, so CheckForTurnAutoEnd and unforced EndTurn calls
        // stop acting during the enemy's turn.
        s_CurrState = ETurnState.ENM_ACTION_UNDERWAY;
        CGUIEndTurn.ShowEndTurnButton(false);
        CCharacterManager.PutOperatorsWithAPToOverwatchState();

        // enemy's turn: a sleeping terrorist (not spawned yet) has no AP, so CComputerBrain leaves him out
        foreach (CCharacter terrorist in CCharacterManager.GetAliveTerroristsList())
        {
            // A sleeping terrorist gets 0 AP; any other alive terrorist gets his max AP.
            terrorist.GetCharDataComponent().SetAP(terrorist.GetCharState() == ECharStates.SLEEPING ? 0 : terrorist.GetCharDataComponent().GetMaxAP());
        }
        CCharacterManager.ResetSpecialStates(ECharType.TERRORIST);
        CCharacterManager.UpdateTerroristsGfxVisibilityForAll();

        CGUIEndTurn.ShowTurnAnnouncement(false);
        CGUIEnmTurnIndicator.ShowIndicator();
        CGUITurnProgressBar.ShowTurnProgressBar(true);

        // Suspends here until the enemy's turn coroutine finishes.
        yield return StartCoroutine(CComputerBrain.ProcessTurn());

        // the player's turn waits for the operators' actions begun in the enemy's turn (an overwatch shot takes its AP at
        // its end); an operator's action may never end once the mission is over (the last one incapacitated)
        while (s_TurnInterrupted || (IsAnyOperatorInAction() && CLevelInit.GetMissionDoneState() == EMissionDoneResult.NOT_DONE))
        {
            yield return 0;
        }

        CGUIEnmTurnIndicator.HideIndicator();
        CGUITurnProgressBar.ShowTurnProgressBar(false);

        // Cleared before the mission check, so it is also reset when the mission ended during the
        // enemy's turn.
        s_TurnEnding = false;

        if (CLevelInit.GetMissionDoneState() != EMissionDoneResult.NOT_DONE)
        {
            // With the mission decided, no player's turn begins: the counter, the AP and the save
            // are left untouched.
            yield break;
        }

        StartPlayerTurn();
    }

    private void StartPlayerTurn()
    {
        // Raised before anything else, so the calls below run with the new turn number.
        s_CurrentTurn++;
        CStats.AdjValue(EStats.TURNS_PLAYED, 1, 0f, string.Empty, false, true);

        CCharacterManager.CheckSpawnEnts();
        CCharacterManager.DecreaseIsShakenCounters();
        CCharacterManager.ResetSpecialStates(ECharType.OPERATOR);
        ResetOperatorsAP();

        // The state returns to waiting before the death check, so the early return below still
        // leaves the player's turn open.
        s_CurrState = ETurnState.WAITING_FOR_PLR_ACTION;

        // an incapacitated operator whose countdown ran out dies now
        CCharacter dyingOp = CCharacterManager.CheckDeathCountdowns();
        if (dyingOp)
        {
            TCharAction dead = new TCharAction();
            dead.Action = ECharActions.DEAD;
            dead.CanInterruptCurrAction = true;
            dyingOp.GetActionManagerComponent().InitAction(dead);
            // The rest of the refresh, the save and the announcement are skipped for this turn.
            return;
        }

        CCharacterManager.UpdateTerroristsGfxVisibilityForAll();
        CCharacterManager.HideUnseenEnemyGhostOverlays();
        CCharacterManager.SelectOperatorForNextTurn();

        CGUIHUD.RefreshOperatorButtons();
        CGUIHUD.RefreshNextCharButtVisibility();
        CGUIAPPoints.RefreshAPPointsVis();
        CGUIEndTurn.ShowEndTurnButton(true);

        // Saves only in playable levels whose loaded scene name doesn't contain "Scene_0_0".
        if (CLevelInit.IsPlayableLvl() && !Application.loadedLevelName.Contains("Scene_0_0"))
        {
            CSaveGame.Save(false);
        }
        CGUIEndTurn.ShowTurnAnnouncement(true);
    }

    private static bool IsAnyOperatorInAction()
    {
        foreach (CCharacter op in CCharacterManager.GetOperatorsList())
        {
            // True as soon as one operator's action manager reports a running action.
            if (op.GetActionManagerComponent().ActionRuns())
            {
                return true;
            }
        }
        return false;
    }

    private static void ResetOperatorsAP()
    {
        foreach (CCharacter op in CCharacterManager.GetOperatorsList())
        {
            // Dead and incapacitated operators keep their AP as it is.
            if (op.GetCharState() != ECharStates.DEAD && op.GetCharState() != ECharStates.INCAPACITATED)
            {
                op.GetCharDataComponent().ResetAP();
            }
        }
        // The rings are refreshed for all operators once, after the loop.
        CCharacterManager.RefreshAllOperatorRings();
    }
}
