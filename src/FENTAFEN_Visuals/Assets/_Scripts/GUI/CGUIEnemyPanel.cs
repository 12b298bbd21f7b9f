/*
 * Shows an info panel with action buttons above the currently selected enemy during turn-based
 * battle, and keeps it pinned to that enemy on screen. ToggleEnemyCharPanel drives everything
 * through the static s_Instance. On show it checks turn mode and action points, collects and sorts
 * the valid buttons, places them in a row, and starts InitPanelAnimCor to lay out labels, the
 * background and navigation. It also registers with CCameraManager so UpdateOnDemand repositions
 * the panel and refreshes its text after the camera moves. Hiding unregisters and deactivates the
 * object. ToggleButtonHint stretches the background to fit a hint text and shrinks it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//the GUI panel shown at the selected enemy character on the battle screen
public partial class CGUIEnemyPanel : MonoBehaviour, IOnDemandUpdate
{
    /// <summary>
    /// Set in Start and read by every static method; only ToggleButtonHint tolerates it being null.
    /// </summary>
    static CGUIEnemyPanel s_Instance = null;
    CCharacter m_EnemyChar = null;
    Transform m_EnemyCharTransform = null;
    Transform m_Transform = null;
    public UILabel m_MajorInfoLabel = null;
    public UILabel m_MinorInfoLabel = null;
    public UISprite m_InfoBcg = null;

    UIPanel m_PanelComp = null; //used to control whether the component is visible or not
    bool m_PanelVisible = false;

    //buttons
    List<CGUIButton> m_VisibleButtons = new List<CGUIButton>(); //all buttons that are enabled for the char
    public CGUIButton[] m_Buttons; //all existing buttons on the panel

    /// <summary>
    /// Background position and size chosen by InitPanelAnimCor, kept so the hint tweens can return
    /// the background to them.
    /// </summary>
    Vector3 m_BcgInitPos = Vector3.zero;
    Vector3 m_BcgInitScale = Vector3.zero;
    /// <summary>
    /// Scale captured in Awake, before Start applies the pop-button size factor to this same
    /// transform.
    /// </summary>
    Vector3 m_InitScale = Vector3.zero;
    /// <summary>
    /// Set from the caller's visibility flag on every toggle; when true no buttons are collected
    /// and the background gets a fixed size.
    /// </summary>
    bool m_CharNotInLineOfSight = false;

    //button hint
    bool m_HintVisible = false;
    public UILabel m_ButtonHintHeader = null;
    public UILabel m_ButtonHintText = null;
    public UISprite m_ButtonHintBcg = null;

    public Camera m_Camera = null;

    void Awake()
    {
        // Runs before Start rescales the transform, so this holds the authored scale; on computers
        // the show path later sets 1.1 times this value, replacing the size factor.
        m_InitScale = transform.localScale;
    }

	void Start ()
    {
        m_PanelComp = gameObject.GetComponent<UIPanel>();
        m_PanelComp.enabled = false; //panel is not visible initially

        m_Transform = transform;

        s_Instance = this; //saves the instance of the class

        float pop_dial_size_factor = CTools.GetPopButtonSizeFactor();
        // Only x and y are scaled; z stays 1 so the panel's depth is unchanged.
        m_PanelComp.transform.localScale = new Vector3(pop_dial_size_factor, pop_dial_size_factor, 1f);
    }

    /// <summary>
    /// Clears the singleton so the static methods do not keep a destroyed instance.
    /// </summary>
    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    /// <summary>
    /// Called through CCameraManager's after-update list while the panel is shown (registered in
    /// ToggleEnemyCharPanel, removed in HidePanelAnimCor), so position and text follow the enemy
    /// after the camera moves.
    /// </summary>
    public void UpdateOnDemand()
    {
        if (m_EnemyChar == null)
        {
            return;
        }

        // Re-enables the panel and this component if they were switched off, for example after
        // Update disabled itself.
        if (!m_PanelComp.enabled)
        {
            m_PanelComp.enabled = true;
            enabled = true;
        }

        Camera cam_comp = CCameraManager.GetStrategyCamera().GetCameraComponent(); //the active battle camera
        Vector3 scr_pos = Vector3.zero;

        Vector3 world_pos = m_EnemyCharTransform.position;
        // WorldToScreenPoint measures y upward from the bottom of the screen; subtracting the
        // screen height makes it a negative offset from the top. With a 1080 px high screen and y
        // = 700 this gives -380, then -425 after the 45 px shift below.
        scr_pos = cam_comp.WorldToScreenPoint(world_pos);
        scr_pos.y = -CTools.GetScreenHeight(cam_comp) + scr_pos.y; //probably because UI is parented to root
        scr_pos.y -= 45f;
        m_Transform.localPosition = new Vector3(scr_pos.x, scr_pos.y, scr_pos.z);

        float dist_to_ge = CCharacterManager.GetActiveChar().GetDistToSelEnemy();
        // The bracketed codes are NGUI label colour markup; the distance is printed with one
        // decimal, e.g. 12.3456 gives "(12.3m)", and [-] ends the colour.
        m_MajorInfoLabel.text = s_Instance.m_EnemyChar.GetCharacterTypeScreenName() + "[aaaaaa] (" + dist_to_ge.ToString("F1") + "m)[-]";
        m_MinorInfoLabel.text = string.Empty + s_Instance.m_EnemyChar.GetWeaponManagerComponent().GetWeaponName() + "\n" + s_Instance.m_EnemyChar.GetCharDataComponent().GetCharHealthText();

        // Squares the distance so it can be compared with the squared spot range without a square
        // root: 30 m gives 900. The range warning takes precedence over the line-of-sight warning,
        // so at most one is added.
        if (dist_to_ge * dist_to_ge > CCharacterManager.GetActiveChar().GetSensesComponent().GetMaxSpotDistSqr())
        {
            m_MinorInfoLabel.text += "\n" + CText.GetText("GUI_CHAR_PANEL_TOO_FAT");
        }
        else if (m_CharNotInLineOfSight)
        {
            m_MinorInfoLabel.text += "\n" + CText.GetText("GUI_CHAR_PANEL_NOT_IN_LINE_OF_SIGHT");
        }
    }

    /// <summary>
    /// Per-frame Update only turns itself off once there is no enemy; positioning happens in
    /// UpdateOnDemand.
    /// </summary>
    void Update()
    {
        if (m_EnemyChar == null)
        {
            enabled = false; //disable the update on update
            return;
        }
    }

    /// <summary>
    /// Waits one frame and then switches NGUI to controller input and focuses the direct child
    /// named "FireButton" if one exists. InitPanelAnimCor has no yield before it sets the
    /// selection, so this runs afterward and the fire button ends up selected instead of the first
    /// sorted button.
    /// </summary>
    IEnumerator SelectFirstButtonDelayed()
    {
        yield return 0;
        Debug.ClearDeveloperConsole();
        UICamera.currentScheme = UICamera.ControlScheme.Controller;

        Transform firt_button_tr = transform.FindChild("FireButton");

        if (firt_button_tr)
        {
            UICamera.selectedObject = firt_button_tr.gameObject;
        }
    }

    /// <summary>
    /// Order matters here. The out-of-ammo warning and the line-of-sight flag are applied before
    /// the turn-mode and action-point early returns. A show request with no turn mode, or with 0
    /// action points, therefore still closes the active-character panel but leaves this panel
    /// hidden. When character is null the previously stored enemy is kept.
    /// </summary>
    public static void ToggleEnemyCharPanel(bool show, CCharacter character, bool isVisibleToCurrChar = true)
    {
        // A repeated request for the current state does nothing, so the warning and the button
        // rebuild are not run twice.
        if (show == IsPanelVisible())
        {
            return; //exit on same state
        }

        // Only warns; the panel still opens, and InitPanelAnimCor shifts the labels because no
        // shot is possible.
        if (show && !CCharacterManager.GetActiveChar().GetWeaponManagerComponent().HasAmmo())
        {
            CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveChar(), CText.GetText("ACTION_OUT_OF_AMMO"), CGUIFlyOutText.EFlyOutTextType.WARNING, 1.0f);
        }

        s_Instance.m_CharNotInLineOfSight = !isVisibleToCurrChar;

        if (show && CGUIActCharPanel.IsPanelVisible())
            CGUIActCharPanel.ToggleActiveCharPanel(false);

        if (show && !CTurnManager.IsTurnModeActive())
        {
            return; //skip when not in turn mode
        }

        if (show && CCharacterManager.GetActiveCharAP() == 0)
        {
            return; //skip if no action points available for the active char
        }

        // Gamepad controls stay off while the panel is open and come back when it closes.
        CGamepadControls.EnableControls(!show);

        //hide the level spot selection
        if (show && CLevelSpotSelection.IsActive())
        {
            CGUICtrlHints.HideCtrlHint();
            CLevelSpotSelection.Deactivate();
        }

        if (character != null)
        {
            s_Instance.m_EnemyChar = character;
            s_Instance.m_EnemyCharTransform = character.gameObject.transform;
        }

        // This block assumes character is non-null, because its transform is read to test
        // knife-kill range.
        if (show)
        {
            if (CTools.PlayedOnComputer())
            {
                s_Instance.m_Transform.localScale = s_Instance.m_InitScale * 1.1f;
            }

            CCharToCharInteraction.HideAllInteractionIcons();

            if (CCharDestGhost.GhostActive())
            {
                CCharDestGhost.ShowGhost(false, Vector2.zero);
            }

            //activate the GameObject
            s_Instance.gameObject.SetActive(true);

            s_Instance.StartCoroutine(s_Instance.SelectFirstButtonDelayed());

            // Cleared before the rebuild so buttons from a previous enemy do not remain.
            s_Instance.m_VisibleButtons.Clear();

            // Publishes whether the active character is close enough for a close-range interaction
            // with this enemy, presumably for the buttons' validity checks that run just after.
            CConditions.Set("SelEnemyCanBeKnifeKilled", CCharToCharInteraction.IsCloseToInteract(CCharacterManager.GetActiveCharTransform().position, character.transform.position));

            int num_act_butts = 0;

            // With the enemy out of sight the list stays empty, so no action buttons are shown and
            // only the info labels appear.
            if (!s_Instance.m_CharNotInLineOfSight)
            {
                num_act_butts = StoreValidButtonsToList();
            }

            PositionVisibleButtons();
        }
        else
        { 
            // Drops UI focus and re-evaluates nearby interactions so the icons hidden on show can
            // return.
            UICamera.selectedObject = null;
            if ((bool)CCharacterManager.GetActiveChar())
            {
                CCharToCharInteraction.EvaluateNearCharsInteractions(CCharacterManager.GetActiveCharTransform().transform.position, CCharacterManager.GetActiveChar(), false, true);
            }
        }

        CControlEvents.ProcessControlEvents("HideButtonHintInst", 1, true);

        // The first show registers for camera updates and marks the panel visible; a later show
        // while already visible only reruns the layout.
        if (show && !s_Instance.m_PanelVisible)
        {
            s_Instance.m_Camera.enabled = false;
            s_Instance.m_Camera.enabled = true;

            //show
            CCameraManager.AddUpdateAfter(s_Instance); //attach to update on demand
            s_Instance.m_PanelVisible = true;
            s_Instance.InitPanelAnim(); //show the panel
            s_Instance.m_PanelComp.enabled = true;
        }
        else if (show && s_Instance.m_PanelVisible)
        {
            s_Instance.InitPanelAnim(); //show the panel
        }
        else if (!show && s_Instance.m_PanelVisible)
        {
            s_Instance.HidePanelAnim();
        }
    }

    /// <summary>
    /// Reports the flag set on show and cleared in HidePanelAnimCor, not whether the UIPanel
    /// component is enabled.
    /// </summary>
    public static bool IsPanelVisible()
    {
        return s_Instance.m_PanelVisible;
    }

    void InitPanelAnim()
    {
        StartCoroutine(InitPanelAnimCor());
    }

    /// <summary>
    /// Contains no yield before its end, so all of it runs at once when started.
    /// </summary>
    IEnumerator InitPanelAnimCor()
    {
        int i;

        //init the scales of all buttons
        for (i = 0; i < m_Buttons.Length; i++)
        {
            // Every button is shrunk to zero first; only the visible ones are restored to scale 1
            // at the end of the loop below, so invalid buttons stay hidden without being
            // deactivated.
            m_Buttons[i].gameObject.transform.localScale = Vector3.zero;
        }

        // Labels are centred with no buttons, moved to x = 5 when the enemy is unseen or there is
        // no ammo, and otherwise placed 35 units right of the last button. With two buttons at x
        // -28 and 28, that puts them at x = 63.
        if (m_VisibleButtons.Count == 0)
        {
            m_MajorInfoLabel.transform.localPosition = new Vector3(0, 10, -3f);
            m_MinorInfoLabel.transform.localPosition = new Vector3(0, 6, -3f);
        }
        else if (m_CharNotInLineOfSight || !CCharacterManager.GetActiveChar().GetWeaponManagerComponent().HasAmmo())
        {
            m_MajorInfoLabel.transform.localPosition = new Vector3(5, 10, -3f);
            m_MinorInfoLabel.transform.localPosition = new Vector3(5, 6, -3f);
        }
        else
        {
            m_MajorInfoLabel.transform.localPosition = new Vector3(m_VisibleButtons[m_VisibleButtons.Count - 1].transform.localPosition.x + 35, 10, -3f);
            m_MinorInfoLabel.transform.localPosition = new Vector3(m_VisibleButtons[m_VisibleButtons.Count - 1].transform.localPosition.x + 35, 6, -3f);
        }

        m_InfoBcg.enabled = true;
        // Starts transparent; the tween at the end fades it to 40% opacity.
        m_InfoBcg.color = Color.clear;

        Vector2 bcg_size = Vector2.zero;
        Vector2 bcg_pos = Vector2.zero;

        if (!m_CharNotInLineOfSight)
        {
            bcg_size = GetBcgSizePos(m_VisibleButtons.Count, out bcg_pos);
        }
        else
        {
            // A fixed size and offset are used when the enemy is out of sight, since no buttons
            // are laid out.
            bcg_size = new Vector2(250, 75);
            bcg_pos = new Vector2(-20, -43);
        }

        m_BcgInitScale = bcg_size;
        m_BcgInitPos = bcg_pos;

        m_InfoBcg.transform.localPosition = new Vector3(bcg_pos.x, bcg_pos.y, 0);
        m_InfoBcg.transform.localScale = new Vector3(m_BcgInitScale.x, m_BcgInitScale.y, 1f);

        for (i = 0; i < m_VisibleButtons.Count; i++)
        {
            m_VisibleButtons[i].gameObject.SetActive(true);

            //add UIButtonKeys to keyboard/controller navigation
            if (!m_VisibleButtons[i].gameObject.GetComponent<UIButtonKeys>())
            {
                m_VisibleButtons[i].gameObject.AddComponent<UIButtonKeys>();
            }
        }

        for (i = 0; i < m_VisibleButtons.Count; i++)
        {
            UIButtonKeys keys = m_VisibleButtons[i].gameObject.GetComponent<UIButtonKeys>();
            Transform button_bcg_tr = m_VisibleButtons[i].transform.Find("Background");

            if (button_bcg_tr)
            {
                // With a gamepad connected the button backgrounds are drawn at about 47% opacity
                // (120/255); otherwise they are opaque white.
                if (CGamepadControls.IsGamepadConnected())
                {
                    button_bcg_tr.GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 120.0f/255.0f);
                }
                else
                {
                    button_bcg_tr.GetComponent<UISprite>().color = Color.white;
                }
            }

            if (i == 0 && CGamepadControls.IsGamepadConnected())
            {
                keys.startsSelected = true;
            }
            else
            {
                keys.startsSelected = false;
            }

            //disable highlight on mouse-over, when controller is plugged-in
            Transform iconTr = m_VisibleButtons[i].transform.Find("Icon");
            // This branch runs only with no gamepad, so the assignment inside sets each
            // icon-targeting UIButtonColor to false, leaving the icon at a fixed 80% white.
            if (iconTr && !CGamepadControls.IsGamepadConnected())
            {
                iconTr.GetComponent<UISprite>().color = new Color(1, 1, 1, 0.8f);
                UIButtonColor[] UIClrs = m_VisibleButtons[i].GetComponents<UIButtonColor>();

                foreach (UIButtonColor clr in UIClrs)
                {
                    if (clr.tweenTarget == iconTr.gameObject)
                    {
                        clr.enabled = CGamepadControls.IsGamepadConnected();
                    }
                }
            }

            // Left/right navigation links neighbours; the last button's right wraps to the first,
            // while the first button gets no left link.
            if (i > 0)
            {
                keys.selectOnLeft = m_VisibleButtons[i - 1].gameObject.GetComponent<UIButtonKeys>();
            }
            if (i < m_VisibleButtons.Count - 1)
            {
                keys.selectOnRight = m_VisibleButtons[i + 1].gameObject.GetComponent<UIButtonKeys>();
            }
            else if (i == m_VisibleButtons.Count - 1)
            {
                keys.selectOnRight = m_VisibleButtons[0].gameObject.GetComponent<UIButtonKeys>();
            }
            m_VisibleButtons[i].RefreshInfoText(); //set the correct text
            m_VisibleButtons[i].gameObject.transform.localScale = new Vector3(1f, 1f, 1f); //enable the button
        }

        TweenColor.Begin(m_InfoBcg.gameObject, 0.01f, new Color(1f, 1f, 1f, 0.4f));

        if (m_VisibleButtons.Count > 0)
        {
            UICamera.selectedObject = m_VisibleButtons[0].gameObject;
        }

        yield break;
    }

    void HidePanelAnim()
    {
        StartCoroutine(HidePanelAnimCor());
    }

    /// <summary>
    /// Has no yield before its end, so everything here takes effect at once when started.
    /// </summary>
    IEnumerator HidePanelAnimCor()
    {
        //take off from update
        CCameraManager.RemoveUpdateAfter(s_Instance); //remove from update on demand
        m_PanelVisible = false;
        s_Instance.m_PanelComp.enabled = false;
        s_Instance.m_InfoBcg.enabled = false; //hack force bcg hide (should work smoothly)

        s_Instance.gameObject.SetActive(false);

        yield break;
    }

    //! called when buttons with previews are rolled over or not
    public static void ToggleButtonHint(bool show, string hint_text, bool inst = false)
    {
        // Hint requests may arrive when no panel instance exists; they are ignored.
        if (!s_Instance)
        {
            return;
        }

        // Instant mode only disables the two labels. It does not reset m_HintVisible or the
        // background size.
        if (inst)
        {
            s_Instance.m_ButtonHintHeader.enabled = false;
            s_Instance.m_ButtonHintText.enabled = false;
        }
        else
        {
            s_Instance.ToggleButtonHintLoc(show, hint_text);
        }
    }

    void ToggleButtonHintLoc(bool show, string hint_text)
    {
        StartCoroutine(ToggleButtonHintCor(show, hint_text));
    }

    /// <summary>
    /// Showing first turns off controller input on the GUI camera, and hiding turns it back on as
    /// its final step. The header is placed 25 units left of the first visible button, so showing
    /// needs at least one visible button.
    /// </summary>
    IEnumerator ToggleButtonHintCor(bool show, string hint_text)
    {
        if (show)
        {
            GameObject.Find("_GUIHUD/GUICamera").GetComponent<UICamera>().useController = false;

            m_HintVisible = true;

            m_ButtonHintText.text = string.Empty;
            m_ButtonHintHeader.text = hint_text;

            m_ButtonHintHeader.enabled = true;
            m_ButtonHintText.enabled = true;

            m_ButtonHintHeader.color = new Color(1f, 1f, 1f, 0f);
            m_ButtonHintText.color = new Color(1f, 1f, 1f, 0f);

            // Keeps the header's current y and uses z = -11.5.
            m_ButtonHintHeader.transform.localPosition = new Vector3(m_VisibleButtons[0].transform.localPosition.x - 25, m_ButtonHintHeader.transform.localPosition.y, -11.5f);

            // Over 0.1 s the background grows to height 145 and moves down 5 units; after that
            // delay the labels fade in from transparent over 0.3 s.
            TweenScale.Begin(m_InfoBcg.gameObject, 0.1f, new Vector3(m_BcgInitScale.x, 145f, 1f));
            TweenPosition.Begin(m_InfoBcg.gameObject, 0.1f, new Vector3(m_BcgInitPos.x, m_BcgInitPos.y - 5, 1f));
            yield return new WaitForSeconds(0.1f);
            TweenColor.Begin(m_ButtonHintHeader.gameObject, 0.3f, Color.white);
            TweenColor.Begin(m_ButtonHintText.gameObject, 0.3f, Color.white);
        }
        else
        {
            // Hiding runs in reverse: labels fade out in 0.1 s, then the background returns to its
            // saved size and position in 0.2 s, and only then are the labels disabled.
            TweenColor.Begin(m_ButtonHintHeader.gameObject, 0.1f, new Color(1f, 1f, 1f, 0f));
            TweenColor.Begin(m_ButtonHintText.gameObject, 0.1f, new Color(1f, 1f, 1f, 0f));
            yield return new WaitForSeconds(0.1f);
            TweenScale.Begin(m_InfoBcg.gameObject, 0.2f, m_BcgInitScale);
            TweenPosition.Begin(m_InfoBcg.gameObject, 0.2f, m_BcgInitPos);
            yield return new WaitForSeconds(0.2f);
            m_ButtonHintHeader.enabled = false;
            m_ButtonHintText.enabled = false;
            m_HintVisible = false;
            GameObject.Find("_GUIHUD/GUICamera").GetComponent<UICamera>().useController = true;
        }
    }

    public static bool IsHintVisible()
    {
        return s_Instance.m_HintVisible;
    }

    public static CCharacter PanelVisibleForChar()
    {
        return s_Instance.m_EnemyChar;
    }

    /// <summary>
    /// Adds every button whose IsButtonValid is true, then sorts by m_ButtonSortIndex ascending.
    /// Returns the resulting count.
    /// </summary>
    static int StoreValidButtonsToList()
    {
        //collect valid buttons into a list
        for (int i = 0; i < s_Instance.m_Buttons.Length; i++)
        {
            if (s_Instance.m_Buttons[i].IsButtonValid())
            {
                s_Instance.m_VisibleButtons.Add(s_Instance.m_Buttons[i]); //add the button into the visible buttons list
            }
        }

        s_Instance.m_VisibleButtons.Sort(delegate(CGUIButton but1, CGUIButton but2)
        {
            return but1.m_ButtonSortIndex.CompareTo(but2.m_ButtonSortIndex);
        });

        return s_Instance.m_VisibleButtons.Count;
    }

    static void PositionVisibleButtons()
    {
        for (int i = 0; i < s_Instance.m_VisibleButtons.Count; i++)
        {
            s_Instance.m_VisibleButtons[i].transform.localPosition = GetButtonPos(i, s_Instance.m_VisibleButtons.Count);
        }
    }

    /// <summary>
    /// Lays buttons out horizontally in units of 28. Two buttons go to -28 and 28, three to -56, 0
    /// and 56, and four to -84, 0, 84 and 168. Any other count leaves (0, 0).
    /// </summary>
    static Vector2 GetButtonPos(int butt_idx, int butt_count)
    {
        int x_difference = 28;
        Vector2 butt_pos = Vector2.zero;

        switch (butt_count)
        {
            case 1://place in the middle
                butt_pos = new Vector2(0, 0);
                break;

            case 2:
                butt_pos = new Vector2(-x_difference + butt_idx * x_difference * 2, 0);
                break;

            case 3:
                butt_pos = new Vector2(-2 * x_difference + butt_idx * x_difference * 2, 0);
                break;

            case 4:
                butt_pos = new Vector2(-3 * x_difference + butt_idx * x_difference * 3, 0);
                break;
        }

        return butt_pos;
    }
}
