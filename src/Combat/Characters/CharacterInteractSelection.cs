/*
 * Drives a static, single-instance target picker. InitSelection stores the action and the
 * candidate list, shows a hint, disables gamepad controls, spawns a marker and selects the first
 * character. Next and previous wrap around the list and move the marker. ConfirmSelection writes
 * the chosen target into the action, hands the action to the active character's action manager and
 * ends the selection, which restores controls and destroys the marker.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterInteractSelection : MonoBehaviour 
{
    private static int s_SelectedCharIdx = -1;

    private static bool s_SelectionActive = false;
    private static GameObject s_SelectorObject = null;
    private static TCharAction s_Action;
    private static List<CCharacter> s_List = new List<CCharacter>();

    public static void Reset() 
    {
        s_SelectionActive = false;
        s_SelectorObject = null;
        // -1 makes the first SelectNextItem land on index 0.
        s_SelectedCharIdx = -1;
    }

    public static void InitSelection(List<CCharacter> characters, TCharAction action)
    {        
        s_Action = action;
        CGUICtrlHints.ShowCtrlHint(string.Empty, "INGAME_HINT_CHAR_SELECT");
        CGamepadControls.EnableControls(false, 51u);
        s_SelectionActive = true;
        s_List = characters;
        s_SelectorObject = CreateSelectorObject();
        // The list must not be empty, because selecting indexes it directly.
        SelectNextItem();
    }

    public static void ConfirmSelection(CCharacter selectedChar = null)
    {
        // Without an explicit character, the highlighted one is used.
        if (!selectedChar) selectedChar = s_List[s_SelectedCharIdx];

        s_Action.TargetCharacter = selectedChar;
        if (s_Action.Action == ECharActions.HEAL || s_Action.FollowingAction == ECharActions.HEAL)
        {
            // Heals, whether direct or as a follow-up action, aim at the chest with a destination
            // distance of 1.0.
            s_Action.Destination = selectedChar.GetChestPos();
            s_Action.DestinationDist = 1.0f;
        }

        CCharacterManager.GetActiveChar().GetActionManagerComponent().InitAction(s_Action);

        EndSelection();
    }

    public static void EndSelection()
    {
        CGUICtrlHints.HideCtrlHint();
        Object.Destroy(s_SelectorObject);
        s_SelectorObject = null;
        CGamepadControls.EnableControls();
        Reset();
    }

	public static void SelectNextItem()
    {
        s_SelectedCharIdx++;
        // Wraps forward: with 3 characters, index 2 goes to 0, and SelectPrevItem wraps 0 back to
        // 2.
        if(s_SelectedCharIdx >= s_List.Count)
        {
            s_SelectedCharIdx = 0;
        }
        SelectItem(s_SelectedCharIdx);
    }

    public static void SelectPrevItem()
    {
        s_SelectedCharIdx--;
        if (s_SelectedCharIdx < 0)
        {
            s_SelectedCharIdx = s_List.Count - 1;
        }
        SelectItem(s_SelectedCharIdx);
    }

    private static void SelectItem(int idx)
    {
        // The marker floats 0.5 units above the head bone.
        s_SelectorObject.transform.position = s_List[idx].GetHeadBonePosition() + new Vector3(0.0f, 0.5f, 0.0f);
    }

    public static CCharacter GetCurrentSelection()
    {      
        return s_List[s_SelectedCharIdx];
    }

  
    private static GameObject CreateSelectorObject()
    {
        GameObject selector_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Props/LevelSpotSelectOK"));
        selector_obj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        return selector_obj;
    }

    public static bool IsActive()
    {
        return s_SelectionActive;
    }

    public static bool IsCharInCurrSelectionList(CCharacter chr)
    {
        return s_List.Contains(chr);
    }
}
