/*
 * Turns named control events from GUI buttons, input handlers and game code into calls on the
 * matching game, camera, GUI and options systems, using one static switch on the event name.
 * Callers pass the name, an integer whose meaning depends on the case (AP cost, list index,
 * grenade type, time-scale percent, operator index), a bool state, an optional world position, an
 * optional operator index and an optional string. When an operator index is given, that operator's
 * state manager and char data components are fetched before the switch, and a few cases rely on
 * them. Apart from the optional debug log, nothing runs while CControls.s_ButtonControlsEnabled is
 * false. Gameplay cases fill a TCharAction and hand it to the active character's action manager
 * through InitAction, and two private helpers check whether the active character or a given
 * operator is dead, incapacitated or sleeping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using uSequencer;

/// <summary>
/// A MonoBehaviour whose shown members are all static, so callers use
/// CControlEvents.ProcessControlEvents without an instance.
/// </summary>
public class CControlEvents : MonoBehaviour {
	private static Dictionary<string, int> ir;
	/// <summary>
	/// The event-name log needs both this flag and a development build; with the flag false,
	/// nothing is logged.
	/// </summary>
	private static bool s_DebugMe = false;
 
// ---------------------------------------------------------------------------------------------
// main event processing function
// ---------------------------------------------------------------------------------------------
  
  public static void ProcessControlEvents(string event_name, int event_idx, bool state, Vector3 pos = default(Vector3), int char_idx = -1, string event_string = "") {
    // These stay null when char_idx is -1. ExplodeRemoteMine, DropMine, DropRemoteMine and
    // ActivateCharCover dereference them, so callers of those events must pass an operator index.
    CCharStateManager stateman_comp = null;
    CCharData char_dat_comp = null;
    if (char_idx != (-1)) {
      stateman_comp = CCharacterManager.GetOperatorForIdx(char_idx).GetStateManagerComponent();
      char_dat_comp = CCharacterManager.GetOperatorForIdx(char_idx).GetCharDataComponent();
    }

    if(Debug.isDebugBuild && s_DebugMe) {
      Debug.Log("CControlEvents::ProcessGUISentEvents: " + event_name);
    }
       
		// This check comes after the component lookup and the log, so those still run for ignored
		// events; menu and options events are skipped too while controls are disabled.
		if(!CControls.s_ButtonControlsEnabled) {
			return;
		}

    // Names are matched exactly and case-sensitively, and unknown names reach the empty default. A
    // return inside a case leaves the whole method; a break only leaves the switch.
    switch(event_name)
    {
        case "HideInGameMenu":
          // The menu button is shown again before the map-camera check, so it comes back even when
          // the toggle below is skipped.
          CGUIIngameMenu.ShowInGameMenuButton(true);
          if(CCameraManager.IsMapCameraActive()) {
            return;
          }
          CGUIIngameMenu.ToggleInGameMenu();
        break;
        case "ShowInGameMenu":
          /* don't show in game menu if map or intel is active -- happens only using the gamepad button START */
          if(CGUIDatapad.IsDatapadActive()) {
        	  return;
          }
          if(CCutscenesManager.IsCutsceneModeActive()) {
            return;
          }
          if(CGUICharIngameTalk.IsActive()) {
            return;
          }
          // Reached only when the datapad, cutscene mode and in-game talk are all inactive.
          CGUIIngameMenu.OpenIngameMenu(false);
        break;


		case "CloseDebugPanel":
			CGUIIngameMenu.SetInGameMenuActive(false) ;
		break;


       case "OpenDebugMenu" :
         CGUIDebugMenu.ShowDebugMenu() ;
        break ;
        /*
         * Controls Screen Handling
         */
        case "ShowGamepadScheme" :
          // This acts only when the datapad is open and the gamepad scheme is not already visible,
          // so a repeated event does not redo the switch. The controls panel is hidden before the
          // scheme is shown.
          if(CGUIDatapad.IsDatapadActive() && !CGUIDatapad.AreGamePadControlsVisible()) {
            CGUIDatapad.ShowControlsPanel(false, true) ;
            CGUIDatapad.ShowGamePadControlsScheme(true);
          }
        break ;

        case "ShowKeyboardScheme" :
          if(CGUIDatapad.IsDatapadActive() && !CGUIDatapad.AreKeyboardControlsVisible()) {
            CGUIDatapad.ShowControlsPanel(false, true) ;
            CGUIDatapad.ShowKeyboardControlsScheme(true);
          }
        break ;

        case "ShowControlsPanel" :
          // Opening the controls panel turns off the other datapad features, and
          // CloseControlsPanel turns them back on, so the two events are meant to come in pairs.
          CGUIDatapad.ShowControlsPanel(true, false) ;
            CGUIDatapad.EnableDatapadFeatures(false) ;
        break ;

        case "CloseControlsPanel" :
          CGUIDatapad.EnableDatapadFeatures(true) ;
            CGUIDatapad.ShowControlsPanel(false, false) ;
          // select exit button by default in datapad
          UICamera.selectedObject = GameObject.Find ("_GUIDatapad/Camera/AnchorCenterObj/ButtonExit");
        break ;
        
        case "ShowBasicControls" :
          // ShowBasicControls puts the basic controls in place of the controls panel, and
          // CloseBasicControls does the reverse.
          CGUIDatapad.ShowBasicControls(true);
          CGUIDatapad.ShowControlsPanel(false, true);
        break ;
        
        case "CloseBasicControls" :
          CGUIDatapad.ShowBasicControls(false);
          CGUIDatapad.ShowControlsPanel(true, false);
        break ;
        
        case "HideKeyboardScheme" :
          // The two Hide cases undo their Show cases: they hide the scheme and bring the controls
          // panel back, but only while that scheme is visible.
          if(CGUIDatapad.IsDatapadActive() && CGUIDatapad.AreKeyboardControlsVisible()) {
            CGUIDatapad.ShowKeyboardControlsScheme(false) ;
            CGUIDatapad.ShowControlsPanel(true, false);
          }
        break ;

        case "HideGamepadScheme" :
          if(CGUIDatapad.IsDatapadActive() && CGUIDatapad.AreGamePadControlsVisible()) {
            CGUIDatapad.ShowGamePadControlsScheme(false) ;
            CGUIDatapad.ShowControlsPanel(true, false);
          }
        break ;

        case "ToggleConditions" :
          // Flips the conditions list from whatever shown state it has now.
          CGUIHUD.EnableConditionsList(!CGUIHUD.CondListShown());
        break ;

        // These cases have empty bodies. The names are recognised, but nothing changes.
        case "ToggleUseDblTapToMove" :
        break ;    
        
        case "ToggleCameraIgnoresObjs":
        break ;
        
        case "ToggleTempCamVertRotEnabled" :
          CCameraManager.ToggleTempCamVertRotEnabled();
        break ;
        
        case "ToggleCamVertRotEnabled" :
          CCameraManager.ToggleCamVertRotEnabled();
        break ;
        
        case "FPSLimit" :
          // Passes true when vertical sync is off (vSyncCount 0) and false for any vSync count
          // above zero.
          CCameraManager.SetFPSLimit(QualitySettings.vSyncCount == 0);
        break ;
        
        case "ToggleCoverEnvVis":
          // state is the wanted visibility. If it already matches, the method returns without
          // calling ShowEnvelopes.
          if(state == CCoverEnvelope.EnvelopesShown())
            return;
          CCoverEnvelope.ShowEnvelopes(state);
        break ;
        
        case "ShowItems":
        break ;    
        
        case "UseActiveItem" :
          // For UseActiveItem and DoInteraction this active-character guard is the whole body.
          if(IsDeadOrIncapacitated()) {
            return ;
          }			
        break ;
        
        case "DoInteraction" :
          if(IsDeadOrIncapacitated()) {
            return ;
          }	
        break;
        
        case "SetActiveChar":		 
          // event_idx is the operator index here. Each guard ends the method: a dead,
          // incapacitated or sleeping operator, zero AP, an interrupted turn, or a turn state
          // other than waiting for player action.
          if(IsDeadOrIncapacitated(event_idx) || IsSleeping(event_idx)) {
            return ; // !!! hack -- should return false, but that doesn't work because we need to handle raycast 		
          }			          
          // Only exactly 0 AP blocks activation; any positive AP passes.
          if(CCharacterManager.GetCharForIdx(event_idx).GetCharDataComponent().GetCurrAP() == 0) {
        	  return ;
          }
          if(CTurnManager.IsTurnInterrupted()) {
              return ;
          }
          if(IsSleeping(event_idx)) {
            return ; // sleeping operator wakes up by touch
          }
          /* !!! SH issue -- we need to process "too low AP" event first before we get this event.
           * However, as it seems in Unity, the order of calls can not be guaranteed.
           * Actually, the chance is high that the order is the one we don't want...
           */          
          if(CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION) {
            return ; // return since the event comes from raycastselect, which is used for operators regardless of state
          }
          // While an interaction selection is open (HealNearChar/UseMorphine start one when there
          // are several targets), clicking an operator in its list confirms that operator as the
          // target and returns. Clicking any other operator ends the selection, and that operator
          // is then made active.
          if(CharacterInteractSelection.IsActive()) {
            if(CharacterInteractSelection.IsCharInCurrSelectionList(CCharacterManager.GetCharForIdx(event_idx))) {
              CharacterInteractSelection.ConfirmSelection(CCharacterManager.GetCharForIdx(event_idx));
              return ;
            } else {
              CharacterInteractSelection.EndSelection();
            }
          }
          CCharacterManager.SetActiveChar(event_idx);
            break;
        
        case "LoadMainMenu":
          CLevelInit.SetLoadingInited(true);		    // load from the "Loader" scene: intro; level 0 and level 1 done
          // Passes -1 for both indices; ReloadLevel passes the current campaign and level instead,
          // and both then load the same loader scene.
          CTransLevelData.SetLevelToLoadIdx(-1, -1);
          Application.LoadLevel("Scene_Loader");       
        break ;

        case "Reload" :          
        break;
        
        case "ReloadLevel":
          // Time.timeScale carries over a scene load, so it is put back to 1 here. ShowFullStats
          // sets it to 0 and xgsp can set any value.
          Time.timeScale = 1f;
          CLevelInit.SetLoadingInited(true);								
          CTransLevelData.SetLevelToLoadIdx(CLevelInit.GetCurrCampaignIdx(), CLevelInit.GetCurrLevelIdx());
          Application.LoadLevel("Scene_Loader");
        break;
        
        case "\t":
          // Does the same as LoadMainMenu and also resets the time scale; here the level indices
          // are set before the loading flag.
          Time.timeScale = 1f;
          CTransLevelData.SetLevelToLoadIdx(-1, -1);
          CLevelInit.SetLoadingInited(true);								
          Application.LoadLevel("Scene_Loader");
        break;

        case "ShowFullStats":
          Time.timeScale = 0.0f;						//pause the normal time behaviour.
          CGUIDatapad.ToggleGUI(true);
          CCameraFade.FadeFromBlack(1, true);   // if we came from game to the equip screen, schedule fade from black
          CGUIGame.ToggleMissionEndPanel(false);            // hide the mission end gui
        break;

// GUI -----------------------------------------------------
        
        case "LayMine" :
		  TCharAction action_par_0 ;
		  // event_idx carries the AP cost. ZeroAPCostProb is taken from the active character's
		  // EXPLOSIVES skill level through GetAPFreeActionChance.
		  action_par_0 = new TCharAction() ;
		  action_par_0.Action = ECharActions.LAY_MINE ;
		  action_par_0.APCost = event_idx ;
		  action_par_0.ZeroAPCostProb = CCharSkills.GetAPFreeActionChance(CCharacterManager.GetActiveChar().GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.EXPLOSIVES), CCharSkills.ECharSkills.EXPLOSIVES); 
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(action_par_0) ;
          action_par_0.ItemToRemoveFromInv = "ProximityMine";
          CGUIActCharPanel.ToggleActiveCharPanel(false);
        break ;
        
        case "LayRemoteMine" :
		  TCharAction action_par_1 ;
		  // Built the same way as LayMine, with LAY_REMOTE_MINE and no inventory item name.
		  action_par_1 = new TCharAction() ;
		  action_par_1.Action = ECharActions.LAY_REMOTE_MINE ;
		  action_par_1.APCost = event_idx ;
          action_par_1.ZeroAPCostProb = CCharSkills.GetAPFreeActionChance(CCharacterManager.GetActiveChar().GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.EXPLOSIVES), CCharSkills.ECharSkills.EXPLOSIVES); 
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(action_par_1) ;
          CGUIActCharPanel.ToggleActiveCharPanel(false);
        break ;
        
        case "ExplodeRemoteMine" :
          // This acts only if a remote mine is stored on the char_idx operator. It detonates the
          // mine, clears the stored reference so a second event finds nothing, and removes one
          // RemoteCtrlExplosives item from the active character's inventory.
          if(char_dat_comp.GetRemoveMineLayed() != null) {
            char_dat_comp.GetRemoveMineLayed().Detonate();
            char_dat_comp.StoreRemoteMine (null) ;
            CCharacterManager.GetActiveChar().GetInventoryComponent().DestroyItem("RemoteCtrlExplosives", 1);
          }
			  break ;
			  
	      case "DropMine" :
          if(IsDeadOrIncapacitated()) {
            return ;
          }	
          // The sound plays on stateman_comp's GameObject, so char_idx must be given; the dead
          // check looks at the active character.
          CGameSounds.PlayGameSound(EGameSounds.CHAR_PLACES_MINE, stateman_comp.gameObject);
        break;

       case "DropRemoteMine" :
          if(IsDeadOrIncapacitated()) {
            return ;
          }		
          CGameSounds.PlayGameSound(EGameSounds.CHAR_PLACES_MINE, stateman_comp.gameObject);
			  break;

        case "KnifeAttackSelEnemy" :
          // The enemy panel is hidden first. FixedProbability is computed here from the
          // KNIFE_ATTACK ability, the active character and the selected enemy, and the
          // TargetCharacter is set to that same selected enemy.
          CGUIEnemyPanel.ToggleEnemyCharPanel(false, null, true);
          TCharAction knife_action;
          knife_action = new TCharAction();
          knife_action.Action = ECharActions.KNIFE_ATTACK;
          knife_action.Ability = EAbilities.KNIFE_ATTACK;
          knife_action.APCost = event_idx;
          knife_action.TargetCharacter = CCharacterManager.GetSelectedEnemy();
          knife_action.FixedProbability = CCombatMath.GetAbilityProb(EAbilities.KNIFE_ATTACK, CCharacterManager.GetActiveChar(), CCharacterManager.GetSelectedEnemy());
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(knife_action);
        break;

        case "HealCharDirect" :
          // With no operator index there is no target; break leaves the switch without queuing
          // anything.
          if(char_idx == -1) {
            break ;
          }
          CCharacter target_for_healing = CCharacterManager.GetOperatorForIdx(char_idx) ;
          TCharAction action_par_3;
          action_par_3 = new TCharAction();
          // A MOVE that is followed by HEAL: the active character walks to within 1.25 units of
          // the target's chest and then heals. The AP cost is fixed at 1, while HealNearChar takes
          // it from event_idx.
          action_par_3.Action = ECharActions.MOVE;
          action_par_3.FollowingAction = ECharActions.HEAL ;
          action_par_3.APCost = 1;
          action_par_3.DestinationDist = 1.25f;
          action_par_3.TargetCharacter = target_for_healing;
          action_par_3.Destination = target_for_healing.GetChestPos() ;
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(action_par_3);
          // we move to a char -- first move to his pos then consider obstacles, his extends, others
            break;

        case "HealNearChar":
        case "UseMorphine":
          // Only HealNearChar checks the condition and shows the "no injured char" fly-out.
          // UseMorphine goes straight to the list search and returns silently if the list is
          // empty.
          if(event_name == "HealNearChar" && !CConditions.IsTrue("InjuredCharNearActChar")) {
            CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveChar(), CText.GetText("NO_INJURED_CHAR_NEAR"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);
            return ;
          }
          // The panel is closed before the list is checked, so it stays closed even when no target
          // is found.
          CGUIActCharPanel.ToggleActiveCharPanel(false);
          List<CCharacter> chars;
          if(event_name == "HealNearChar") {
            chars = CCharToCharInteraction.GetNearInjuredChars(CCharacterManager.GetActiveChar(), CCharacterManager.GetActiveCharTransform().position);
          } else {
            chars = CCharToCharInteraction.GetNearIncapChars(CCharacterManager.GetActiveChar(), CCharacterManager.GetActiveCharTransform().position);
          }
          if(chars.Count == 0) {
            return ;
          }		

          TCharAction action_par_4;
          action_par_4 = new TCharAction();
          action_par_4.Action = ECharActions.MOVE;
          if(event_name == "HealNearChar") {
            action_par_4.FollowingAction = ECharActions.HEAL ;
          } else {
            action_par_4.FollowingAction = ECharActions.USE_MORPHINE;
          }
          action_par_4.APCost = event_idx;
          action_par_4.DestinationDist = 1.25f ;
          
          // With one candidate it is targeted directly. With two or more, the prepared action is
          // handed to an interaction selection, which SetActiveChar finishes through
          // ConfirmSelection.
          if(chars.Count == 1) {				
            action_par_4.TargetCharacter = chars[0];
            
            // When the only injured character is the active character, no move is needed: the
            // action becomes a plain HEAL with NOTDEF as follow-up and no destination.
            if(chars[0] == CCharacterManager.GetActiveChar()) {
              action_par_4.Action = ECharActions.HEAL ;
              action_par_4.FollowingAction = ECharActions.NOTDEF;									
            } else {
              action_par_4.Destination = chars[0].GetChestPos() ;
            }
            CCharacterManager.GetActiveCharActionManagerComp().InitAction(action_par_4);
          } else {
            CharacterInteractSelection.InitSelection(chars, action_par_4);
          }        

        break;
        
        case "LootNearObj":
          CGUIActCharPanel.ToggleActiveCharPanel(false);
          List<CLootBox> lootable_boxes = CCharToCharInteraction.GetNearLootableBoxes(CCharacterManager.GetActiveChar(), CCharacterManager.GetActiveCharTransform().position);
          // Only the first box in the list is used, even when several are near. The character
          // moves to within 1.0 unit of that box and then loots it.
          if(lootable_boxes.Count == 0) {
            return ;
          }
          TCharAction action_par_5;
          action_par_5 = new TCharAction();
          action_par_5.Action = ECharActions.MOVE;

          action_par_5.FollowingAction = ECharActions.LOOT_OBJECT ;
          action_par_5.APCost = event_idx;
          action_par_5.DestinationDist = 1.0f ;
                   
          action_par_5.TargetObject = lootable_boxes[0].gameObject;
          action_par_5.Destination = lootable_boxes[0].transform.position ;	
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(action_par_5);
        break;
        
        case "ReviveWithMorphine":
        break;
        
        case "DetonateRemote" :
          if(IsDeadOrIncapacitated()) {
            return ;
          }	
        break;
        
        case "SetGrenadeTarget":
          // Only the DEAD state is checked here.
          if(CCharacterManager.GetActiveChar().GetCurrState() == ECharStates.DEAD) {
            return;
          }
          // This works as a toggle. If spot selection is already on, it is cancelled and the info
          // text hidden. Otherwise the AP cost in event_idx is stored on the active character, for
          // ThrowGrenade to read back, and grenade spot mode starts.
          if(CLevelTapSolver.GettingSpotActive()) {
            CGUIGame.ToggleInfoText(false);
            CLevelTapSolver.ToggleGetSpotMode(false, ESelectSpotMode.GRENADE) ;
          } else {
            CCharacterManager.GetActiveChar().GetCharDataComponent().StoreCurrentActionAPCost(event_idx);
            CGUIGame.ToggleInfoText(true, EInfoTextType.SETTING_GRENADE_TARGET) ;
            CLevelTapSolver.ToggleGetSpotMode(true, ESelectSpotMode.GRENADE) ;
          }
        break;

		case "DoStealthKill":
		break;

// ---------------------------------------------------------------------------------------------
// from main menu      
// ---------------------------------------------------------------------------------------------
        case "SwitchQualityMode" :
          // Swaps between quality levels 0 and 1: level 1 goes to 0, and any other level, 2 or
          // above included, goes to 1.
          if(QualitySettings.GetQualityLevel() == 1) {
            QualitySettings.SetQualityLevel(0);
          } 
          else {
            QualitySettings.SetQualityLevel(1);
          }  
          CQualityDependantAsset.RefreshQualityDepAssets(); // small and medium res
          // After the assets are refreshed, stores true only when level 1 ended up active.
          CTools.StoreBool(QualitySettings.GetQualityLevel()==1, "Prefs_UseHightVisQuality");
        break;
        
        case "Fire" :
        break ;

        case "EndZoneReached":
          // OperatorsReachedExitZone reports the same result; only this case also shows the
          // end-mission text.
          CMissionState.MissionDone(EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE);
			    CGUIHUD.ShowEndMissionText(true);
		    break ;

        case "CloseMap":
          // If the datapad was opened at level start or at mission end, closing the map re-enters
          // this method with ShowEquipScreen or ReloadLevel and returns, which skips the normal
          // close. The nested call goes through the same controls-enabled check.
          if(CGUIDatapad.GetIsActivatedAtLvlStart()) {
            CControlEvents.ProcessControlEvents("ShowEquipScreen", -1, false, Vector3.zero, -1) ;
            return ;
          } else if(CGUIDatapad.GetIsActivatedAtMissionEnd()) {
            CControlEvents.ProcessControlEvents("ReloadLevel", 0, false, Vector3.zero, -1) ;
            return ;
          } else {
            // The normal in-game close: leave intel, turn off the datapad, turn scene touch
            // controls back on and show the menu button.
            CGUIDatapad.ExitIntel();
            CGUIDatapad.EnableDatapad (false, false, false) ;
            // enable scene controls as normal in case we come from scene clicking - mouse
            CInput.EnableSceneTouchControls(true);          
            CGUIIngameMenu.ShowInGameMenuButton (true) ;
          }
        break ;
        
        case "EquippingClickedListItem":
          CGUIEquip.SelectItem(event_idx);
        break;
        
        case "SelectOperator" :
          // event_idx is the operator index. Each guard returns without activating: an interrupted
          // turn, an incapacitated or dead operator, zero AP, or a turn state other than waiting
          // for player action.
          if(CTurnManager.IsTurnInterrupted()) {
            return ;
          }	
          CCharacter plr_char ;
          plr_char = CCharacterManager.GetCharForIdx(event_idx) ;
          if(plr_char.GetCurrState() == ECharStates.INCAPACITATED || plr_char.GetCurrState() == ECharStates.DEAD) {
            return ;       
          } else if(plr_char.GetCharDataComponent().GetCurrAP() == 0) {
            return ;
          } else if(CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION) {
            return ;
          }
          CCharacterManager.SetActiveChar(event_idx);
        break ;

        case "EnableDatapad":
          CGUIDatapad.EnableDatapad (true, false, false) ;
        break ;

// GUI
        case "RemoveEqItem":
          CGUIEquipScreen.RemoveEquipItem(event_idx);
        break ;

        case "EquipSelectNextChar":
          CGUIEquipScreen.SelectNextChar();
        break ;

        case "EquipSelectPrevChar":
          CGUIEquipScreen.SelectPrevChar();
        break ;

        case "ShowEquipScreen":
			    CGUIHUD.ShowMissionText(false) ;
          CGUIEquipScreen.Show(true);
        break;
        
        case "CloseEquipScreen":
          CGUIEquipScreen.PressedExit();
        break;
        
        case "ShowMap":
          // Each guard returns: menu or options open, datapad already open, not the player's
          // action phase, an interrupted turn, or in-game talk active.
          if(CGUIIngameMenu.IsInGameMenuActive() || CGUIOptions.IsActive()) {
            return ;
          }
          if(CGUIDatapad.IsDatapadActive()) {
            return ;
          }
          if(CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION) {
          return ;
          }
          if(CTurnManager.IsTurnInterrupted()) {
              return ;
          }
          if(CGUICharIngameTalk.IsActive()) {
            return ;
          }
          // For example, controls given at 10.0 s and a press at 10.6 s gives 0.6 < 1.0, so the
          // event is ignored; a press at 11.0 s passes.
          if(Time.time - CLevelInit.GetTimePlayerGotControls() < 1.0f) {
            return ;					// prevent func call if not looking at HUD
                                     // but pressing tab
          }
          CGUIDatapad.EnableDatapad (true, false, true) ;
        break ;
        
        case "ShowMapPanel":
          // The map panel stays closed while the datapad button lock is on.
          if(CGUIDatapad.GetButtonLockActive()) {
            return ;
          }
          CGUIDatapad.ToggleMap(true);
        break ;
        
        case "EquipCurrItem":
          CGUIEquipScreen.EquipCurrentSelItem();
        break;
        
        case "RemoveCurrItem":
          CGUIEquipScreen.RemoveCurrentSelItem();
        break;
        
        case "EquipAutomatic":
          CGUIEquipScreen.AutoEquip();
        break;
        
        case "EquipReset":
          CGUIEquipScreen.Reset();
        break;
        
        case "EquipSelectedChar":
          // Calls SelectNextChar, the same as EquipSelectNextChar.
          CGUIEquipScreen.SelectNextChar();
        break;
        
        case "EquipShowPrevItem":
          CGUIEquipScreen.ShowPrevPoolItem();
        break;
        
        case "EquipShowNextItem":
          CGUIEquipScreen.ShowNextPoolItem();
        break;

// internal tiles
		
        case "SelectEnemy" :
          // event_idx is the index into the on-screen enemy list. Selection happens only in the
          // player's action phase of a turn that is not interrupted.
          if(CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION) {
            return ;
          }	
          if(CTurnManager.IsTurnInterrupted()) {
              return ;
          }
          CCharacterManager.SelectEnemyFromScreenList(event_idx);
        break ;
        
        case "OperatorKilled" :
          CCharacterManager.OperatorKilled();
        break;

        case "ToggleMapCamera" :
          CGUIDatapad.EnableDatapad (true, false, false) ;
        break ;

        case "OperatorsReachedExitZone" :
            CMissionState.MissionDone(EMissionDoneResult.WON_OPERATORS_REACHED_EXIT_ZONE);
			  break;

        case "LoadNextLevel":
          CLevelInit.LoadNextLevel();
        break;

// menu 
// main
	      case "QuitGame" :
          // Application.Quit has no effect while running in the Unity editor.
          Application.Quit();
	      break;
	      
// options menu		
			
		case "ShowOptionsMenu":
          CGUIDatapad.ShowOptions(true);
		break ;
			
		case "CloseOptionsMenu":
          CGUIDatapad.ShowOptions(false);
		break ;
			
		case "CloseInGameMenu":
        break ;

        case "CloseIngameOptionsMenu":
          // Closes the options through CGUIOptions first and then hides them in the datapad;
          // CloseOptionsMenu does only the second step.
          CGUIOptions.CloseOptions();
          CGUIDatapad.ShowOptions(false);
        break ;
          
        case "OptionsToggleDiff":
          // Records that difficulty changed mid-mission, then flips veteran mode and refreshes the
          // option labels so they show the new value.
          CDifficultySettings.SetDiffChangedDuringMission(true);
          CLevelInit.EnableVeteranMode(!CLevelInit.IsVeteranModeEnabled());
          CGUIOptions.RefreshLabels() ;
        break;
        
        case "OptionsToggleFOW":
          FOWSystem.ToggleEnabledByOptions() ;
          CGUIOptions.RefreshLabels() ;
        break ;
        case "OptionsToggleGFX" :
          // Besides flipping the mode and refreshing labels, this also toggles the main menu's
          // enhanced camera.
          CLevelInit.EnableEnhGFXMode(!CLevelInit.IsEnhGFXModeEnabled());
          CGUIOptions.RefreshLabels() ;
          CGUIMainMenu.ToggleEnhMenuCamera();
        break ;
        case "OptionsChangeLanguage":
          CLevelInit.ChangeCurrGameLanguage();
          CGUIOptions.RefreshLabels();
        break;			
        
        case "OptionsChangeActionCamProb":
          CCameraManager.ChangeActionCamProb();
          CGUIOptions.RefreshLabels();
        break;
        
        case "RotateCamLeft" :
          if(CTurnManager.IsTurnInterrupted()) {
              return ;
          }
          // -1 and 1 rotate in opposite directions. Both rotate cases show the rotate buttons,
          // schedule them to fade, and tell the spot selection and destination ghost to reset
          // their virtual touch on the next position update.
          CCameraManager.RotateStrategyCamera(-1);
          CGUIHUD.FadeRotateCamButtons(true);
          CGUIHUD.FadeRotateCamButtonsDelayed(false);
          CLevelSpotSelection.ResetVirtTouchOnNextPosUpdate();
          CCharDestGhost.ResetVirtTouchOnNextPosUpdate();
        break ;
        
        case "RotateCamRight" :
          if(CTurnManager.IsTurnInterrupted()) {
              return ;
          }
          CCameraManager.RotateStrategyCamera(1);
          CGUIHUD.FadeRotateCamButtons(true);
          CGUIHUD.FadeRotateCamButtonsDelayed(false);
          CLevelSpotSelection.ResetVirtTouchOnNextPosUpdate();
          CCharDestGhost.ResetVirtTouchOnNextPosUpdate();
        break ;

        case "OptionsToggleSFX":
          // ToggleSounds flips the current setting, while OptionsToggleMusic sets music to the
          // given state.
          CGameSounds.ToggleSounds();
        break;
        
        case "OptionsToggleRadio":
        break;
        
        case "OptionsToggleMusic":
          CMusic.SetMusicState(state);
        break;
        
// in game
        case "StartCutscene":
          // The string argument carries what StartCutscene needs; event_idx is not used.
          CCutscenesManager.StartCutscene(event_string) ;
        break;
        
        case "EndPlayerTurn":
          // Uses the same one-second delay after controls are given as ShowMap.
          if(Time.time - CLevelInit.GetTimePlayerGotControls() < 1.0f) {
            return ;					// prevent func call if not looking at HUD
                                      // but pressing space bar
          }
          CTurnManager.EndTurn();
        break ;
             
        case "FireAtSelectedEnemy" :
          TCharAction fire_at_enemy_action;
          // A SHOOT with BASIC_SHOT at the selected enemy, with the AP cost from event_idx. Unlike
          // the knife attack, no FixedProbability is set, and the enemy panel is hidden after
          // InitAction.
          fire_at_enemy_action = new TCharAction();
          fire_at_enemy_action.Action = ECharActions.SHOOT;
          fire_at_enemy_action.APCost = event_idx; 
          fire_at_enemy_action.Ability = EAbilities.BASIC_SHOT;
          fire_at_enemy_action.TargetCharacter = CCharacterManager.GetSelectedEnemy();
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(fire_at_enemy_action);
          CGUIEnemyPanel.ToggleEnemyCharPanel(false, null, true);
			    break;

        case "FireAtSelectedEnemyPrecise" :
          TCharAction prec_at_enemy_action;
          // Differs from FireAtSelectedEnemy only in using AIMED_SHOT.
          prec_at_enemy_action = new TCharAction();
          prec_at_enemy_action.Action = ECharActions.SHOOT;
          prec_at_enemy_action.APCost = event_idx; 
          prec_at_enemy_action.Ability = EAbilities.AIMED_SHOT;
          prec_at_enemy_action.TargetCharacter = CCharacterManager.GetSelectedEnemy();
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(prec_at_enemy_action);
          CGUIEnemyPanel.ToggleEnemyCharPanel(false, null, true);
			    break;
			
        case "ActCharReload" :
          TCharAction reload_action;
          reload_action = new TCharAction();
          reload_action.Action = ECharActions.RELOAD;
          reload_action.APCost = event_idx;
          // The zero-AP chance uses the skill that matches the current weapon's skill type instead
          // of a fixed skill.
          CCharSkills.ECharSkills skill_type_for_rel = CCharacterManager.GetActiveChar().GetWeaponManagerComponent().GetCurrWeaponSkillType();
          reload_action.ZeroAPCostProb = CCharSkills.GetAPFreeActionChance(CCharacterManager.GetActiveChar().GetSkillComponent().GetCharSkill(skill_type_for_rel), skill_type_for_rel);
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(reload_action);
          CGUIEnemyPanel.ToggleEnemyCharPanel(false, null, true);
        break;
        
        case "ThrowGrenade":
          TCharAction at_grenade_action;
          at_grenade_action = new TCharAction();
          at_grenade_action.Action = ECharActions.THROW_GRENADE;
          // pos is the chosen target spot. event_idx picks the item: 0 FragGrenade, 1 FlashBang,
          // any other value SmokeGrenade. The Select…Target cases below pass 0, 1 and 2 to
          // CLevelSpotSelection.Activate.
          at_grenade_action.Destination = pos;
          at_grenade_action.Parameter = event_idx;
          if(event_idx == 0) {
            at_grenade_action.ItemToRemoveFromInv = "FragGrenade";
          } else if(event_idx == 1) {
            at_grenade_action.ItemToRemoveFromInv = "FlashBang";
          } else {
            at_grenade_action.ItemToRemoveFromInv = "SmokeGrenade";
          }
          at_grenade_action.ZeroAPCostProb = CCharSkills.GetAPFreeActionChance(CCharacterManager.GetActiveChar().GetSkillComponent().GetCharSkill(CCharSkills.ECharSkills.GRENADE), CCharSkills.ECharSkills.GRENADE);                                            
          // event_idx holds the grenade type here, so the AP cost is read back from the value
          // stored earlier by SetGrenadeTarget or a Select…Target case.
          at_grenade_action.APCost = CCharacterManager.GetActiveChar().GetCharDataComponent().GetCurrentActionAPCost(true); // called only for grenades

          CCharacterManager.GetActiveCharActionManagerComp().InitAction(at_grenade_action);
          // Spot selection is turned off once the throw has been queued.
          CLevelSpotSelection.Deactivate (false);
        break ;

        case "EquipSilencer":
          TCharAction equip_action;
          // Attaching and detaching the silencer differ only in the action, and both take the AP
          // cost from event_idx and close the panel.
          equip_action = new TCharAction();
          equip_action.Action = ECharActions.ATTACH_SILENCER;
          equip_action.APCost = event_idx;
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(equip_action);
          CGUIActCharPanel.ToggleActiveCharPanel(false);
        break ;

        case "UnEquipSilencer":
          TCharAction unequip_action;
          unequip_action = new TCharAction();
          unequip_action.Action = ECharActions.DETACH_SILENCER;
          unequip_action.APCost = event_idx;
          CCharacterManager.GetActiveCharActionManagerComp().InitAction(unequip_action);
          CGUIActCharPanel.ToggleActiveCharPanel(false);
        break ;

        case "SelectGrenadeTarget" :
          // Shows the keyboard/mouse hint unless a gamepad has been used. The three
          // target-selection cases differ only in the parameter passed to Activate.
          if(!CControls.HasUsedGamePad()) {
            CGUICtrlHints.ShowCtrlHint(string.Empty, "CTRLHINT_THROWING_GRENADE");
          } else {
            CGUICtrlHints.ShowCtrlHint(string.Empty, "CTRLHINT_GAMEPAD_THROWING_GRENADE");
          }
          CGUIActCharPanel.ToggleActiveCharPanel(false) ;
          CCharacterManager.GetActiveChar().GetCharDataComponent().StoreCurrentActionAPCost(event_idx);
          CLevelSpotSelection.Activate(CLevelSpotSelection.ESpotSelType.GRENADE_THROW, 0);
        break ; 
        
        case "SelectFlashBangTarget" :
          if(!CControls.HasUsedGamePad()) {
            CGUICtrlHints.ShowCtrlHint(string.Empty, "CTRLHINT_THROWING_GRENADE");
          } else {
            CGUICtrlHints.ShowCtrlHint(string.Empty, "CTRLHINT_GAMEPAD_THROWING_GRENADE");
          }
          CGUIActCharPanel.ToggleActiveCharPanel(false) ;
          CCharacterManager.GetActiveChar().GetCharDataComponent().StoreCurrentActionAPCost(event_idx);
          CLevelSpotSelection.Activate(CLevelSpotSelection.ESpotSelType.GRENADE_THROW, 1) ;
        break ;
        
        case "SelectSmokeGrenadeTarget" :
          if(!CControls.HasUsedGamePad()) {
            CGUICtrlHints.ShowCtrlHint(string.Empty, "CTRLHINT_THROWING_GRENADE");
          } else {
            CGUICtrlHints.ShowCtrlHint(string.Empty, "CTRLHINT_GAMEPAD_THROWING_GRENADE");
          }
          CGUIActCharPanel.ToggleActiveCharPanel(false) ;
          CCharacterManager.GetActiveChar().GetCharDataComponent().StoreCurrentActionAPCost(event_idx);
          CLevelSpotSelection.Activate(CLevelSpotSelection.ESpotSelType.GRENADE_THROW, 2) ;
        break ;

		case "ShowDebugKeyboard":
			CDebugKeyboard.ShowKeyboard();
			break;
			
        case "dis":
          // These three cases pass event_idx and event_string straight on to their CTools calls.
          CTools.ToggleGOsContStr(event_idx, event_string) ;
        break ;        
        case "rend":
          CTools.ToggleGORendererContStr(event_idx, event_string) ;
        break ;
        case "mat":
          CTools.ToggleGORendererWMat(event_idx, event_string) ;
        break ;
        case "xgsp":
          // event_idx is a percentage: 100 gives 1.0 and 50 gives 0.5. Dividing by 100.0f keeps
          // the fraction; integer division would make 25 / 100 give 0.
          Time.timeScale = event_idx / 100.0f ;
        break ;
        
        case "DbgResetRegistry" :
          // Deletes every key in PlayerPrefs.
          PlayerPrefs.DeleteAll();
        break ;        
		
        case "SelectPrevVisibleEnemy" :
          // Enemy and operator cycling is blocked while the datapad is open.
          if(CGUIDatapad.IsDatapadActive()) {
            return ;
          }
          CCharacterManager.SelectPrevEnemySeenThisTurn();
        break ;
        
        case "SelectNextVisibleEnemy" :
          if(CGUIDatapad.IsDatapadActive()) {
            return ;
          }
          CCharacterManager.SelectNextEnemySeenThisTurn();
        break ;
        
        case "SelectNextOperator" :
          if(CGUIDatapad.IsDatapadActive()) {
            return ;
          }
          CCharacterManager.SelectNextOperator();
        break ;
        
        case "SelectPrevOperator" :
          if(CGUIDatapad.IsDatapadActive()) {
            return ;
          }          
          // The previous operator is reached through SelectNextOperator with arguments 0.0f and
          // true, not through a separate method.
          CCharacterManager.SelectNextOperator(0.0f, true);
        break ;

		case "HideButtonHint" :
          // event_idx 0 targets the active character panel's hint and any other value targets the
          // enemy panel's. The Inst variant passes true as the third argument.
          if(event_idx == 0) {
            CGUIActCharPanel.ToggleButtonHint(false, "", false) ;
          } else {
            CGUIEnemyPanel.ToggleButtonHint(false, "", false) ;
          }
		break ;
		
		case "HideButtonHintInst" :
          if(event_idx == 0) {
            CGUIActCharPanel.ToggleButtonHint(false, "", true) ;
          } else {
            CGUIEnemyPanel.ToggleButtonHint(false, "", true) ;
          }
		break ;
		
		case "ShowButtonHint" :
          if(event_idx == 0) {
            CGUIActCharPanel.ToggleButtonHint(true, event_string) ;
          } else {
            CGUIEnemyPanel.ToggleButtonHint(true, event_string) ;
          }
		break ;
		
		case "HideGameInfoPanel" :
			CGUIGameInfo.ShowGameInfoPanel(false);
		break ;

		case "TutorialHintPressed" :
		  CGUITutorialHints.ButtonPressed() ;
		break ;
		
		case "OpenCharInv" :
      CGUIActCharPanel.ToggleActiveCharPanel(true) ;
		break ;
		
		case "ActivateCharCover":
      // Takes event_idx AP from the char_idx operator (a cost of 2 adjusts by -2), then sets
      // EXTRA_COVER. Both components come from char_idx, so it must be given.
      char_dat_comp.AdjustCurrAP(-event_idx, false);
			stateman_comp.SetCurrentSpecialState(ESpecialStates.EXTRA_COVER) ;
      CGUIActCharPanel.ToggleActiveCharPanel(false) ;
		break ;

    case "EndTurnMode" :
      // Both turn-mode cases check the current mode first, so a repeated event does nothing.
      // Starting a turn switches music to action style and wakes all operators before turn mode is
      // enabled.
      if(CTurnManager.IsTurnModeActive()) {
        CTurnManager.EnableTurnMode(false, false);
      }
    break ;

    case "StartTurnMode" :
      if(!CTurnManager.IsTurnModeActive()) {
        CMusic.SwitchToActionStyle() ;
        CCharacterManager.WakeUpAllChars(ECharType.OPERATOR, false) ;
        CTurnManager.EnableTurnMode(true, true) ;
      }
    break;
    
    case "CenterOnActChar" :
      // Moves the strategy camera to the active character and opens its panel, with 0 as the
      // second argument, only if the panel is hidden.
      CCameraManager.MoveStrategyCamera(CCharacterManager.GetActiveCharGO().transform.position) ;
      if(!CGUIActCharPanel.IsPanelVisible()) {
        CGUIActCharPanel.ToggleActiveCharPanel(true, 0) ;
      }
    break;
    
    case "ToggleLevelRoofs" :
      CLevelRoof.ToggleLevelRoofs();
    break;
    
		case "BoughtGrenadeEnhancer":
			// The flag is stored against the current player name.
			CTools.StoreBool(true, "Inv_GrenadeEnhancementBought", CPlayerID.GetPlayerName());
		break;
		
		case "BoughtTraining":
			// Each event adds a fixed 100 experience points.
			CExperiencePoints.Add(100);
		break;
		
    // Unmatched names end here and do nothing.
    default : 

      break;    
    }   
  }

  /// <summary>
  /// The -1 default checks the active character; any other value is an operator index for
  /// GetOperatorForIdx. Returns true for DEAD or INCAPACITATED and false for every other state,
  /// SLEEPING included.
  /// </summary>
  private static bool IsDeadOrIncapacitated(int char_idx = (-1)) {
    if(char_idx == (-1)) {
      return CCharacterManager.GetActiveChar().GetCurrState() == ECharStates.DEAD || CCharacterManager.GetActiveChar().GetCurrState() == ECharStates.INCAPACITATED;      
    } else {
      return CCharacterManager.GetOperatorForIdx(char_idx).GetCurrState() == ECharStates.DEAD || CCharacterManager.GetOperatorForIdx(char_idx).GetCurrState() == ECharStates.INCAPACITATED;      
    }
  }
  
  /// <summary>
  /// Uses the same index rule as IsDeadOrIncapacitated and returns true only for SLEEPING.
  /// </summary>
  private static bool IsSleeping(int char_idx = (-1)) {
    if(char_idx == (-1)) {
      return CCharacterManager.GetActiveChar().GetCurrState() == ECharStates.SLEEPING;      
    } else {
      return CCharacterManager.GetOperatorForIdx(char_idx).GetCurrState() == ECharStates.SLEEPING;      
    }
  }
 
}
