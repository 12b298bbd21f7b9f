/*
 * Shows a row of action buttons next to the active character during turn mode, and an expandable
 * hint box over them. Static calls reach the single instance stored in Awake.
 * ToggleActiveCharPanel opens the panel in this order: it sets condition flags, collects and sorts
 * the valid buttons for a group, positions them, registers with the camera manager for per-frame
 * repositioning, then runs InitPanelAnimCor to colour the buttons and link their keyboard or
 * gamepad navigation. HidePanelAnimCor undoes all of that in one pass. The hint coroutine grows
 * the shared background sprite and later shrinks it back to the size and position stored on open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CGUIActCharPanel : MonoBehaviour, IOnDemandUpdate
{
    /// <summary>
    /// Set in Awake and cleared by ResetStaticVars. Only IsPanelVisible, ToggleButtonHint and
    /// CorrectButtonPrefabLinks check it for null before use.
    /// </summary>
    static CGUIActCharPanel s_Instance;
    private CCharacter m_ActiveChar;
    private Transform m_ActiveCharTransform;
    private Transform m_Transform;
    public UILabel m_MajorInfoLabel;
    public UILabel m_MinorInfoLabel;
    private UIPanel m_PanelComp;
    private bool m_PanelVisible;
    public CGUIButton[] m_Buttons;
    public Camera m_Camera;
    private Vector3 m_InitScale = Vector3.zero;
    private Vector3 m_ButtonInitScale;
    private Vector3 m_BcgInitPos;
    private Vector3 m_BcgInitScale;
    /// <summary>
    /// Filled and sorted by StoreValidButtonsToList, and emptied by HidePanelAnimCor.
    /// </summary>
    private List<CGUIButton> m_VisibleButtons = new List<CGUIButton>();
    /// <summary>
    /// A toggle to the same visibility returns early only when the group also matches. Showing a
    /// different group while the panel is open rebuilds the buttons.
    /// </summary>
    private int m_LastPanelButtonGrp;
    private bool m_HintVisible = false;

    public UILabel m_ButtonHintHeader;
    public UILabel m_ButtonHintText;
    public UISprite m_ButtonHintBcg;
    

    private void Awake()
    {
        s_Instance = this;
        m_InitScale = transform.localScale;
    }

    void Start()
    {
        m_PanelComp = gameObject.GetComponent<UIPanel>();
        m_PanelComp.enabled = false;
        m_Transform = transform;
        // Requires m_Buttons to have at least one entry.
        m_ButtonInitScale = m_Buttons[0].gameObject.transform.localScale;

        float sizeFact = CTools.GetPopButtonSizeFactor();
        m_PanelComp.transform.localScale = new Vector3(sizeFact, sizeFact, 1f);
        // The transform two levels up must carry a Camera. Otherwise cam is null and the next line
        // throws.
        Camera cam = transform.parent.transform.parent.GetComponent<Camera>();
        cam.enabled = false;
        cam.enabled = true;
    }
    public static void ResetStaticVars()
    {
        s_Instance = null;
    }
    /// <summary>
    /// Runs only while registered through AddUpdateAfter. Screen y minus screen height gives an
    /// offset down from the top edge: with height 1080 and y 700 this is -380, and -435 after the
    /// 55-unit drop.
    /// </summary>
    public void UpdateOnDemand()
    {
        if (m_ActiveChar == null)
        {
            return;
        }

        Camera camera = CCameraManager.GetStrategyCamera().GetCameraComponent();
        Vector3 pos = Vector3.zero;
        Vector3 tmp_pos = m_ActiveCharTransform.position;
        pos = camera.WorldToScreenPoint(tmp_pos);
        pos.y = -CTools.GetScreenHeight(camera) + pos.y;
        pos.y -= 55f;
        m_Transform.localPosition = new Vector3(pos.x, pos.y, pos.z);
    }
    void Update()
    {
        if (m_ActiveChar == null)
        {
            return;
        }

        // Clears the minor info label on every frame while a character is bound.
        m_MinorInfoLabel.text = string.Empty;
    }
    
    public static void ToggleActiveCharPanel(int buttonGrpIdx = 0)
    {
        // Flips the current visibility. If the panel is open and group 0 is passed, the panel
        // closes.
        ToggleActiveCharPanel(!s_Instance.m_PanelVisible, buttonGrpIdx);
    }
    public static void ToggleActiveCharPanel(bool show, int buttonGrpIdx = 0)
    {
        if (show == IsPanelVisible() && s_Instance.m_LastPanelButtonGrp == buttonGrpIdx)
        {
            return;
        }
		
        CCharacter char1 = CCharacterManager.GetActiveChar();

        // The zero-AP and turn-mode checks return before gamepad controls are touched, so neither
        // leaves the controls disabled.
        if (show && CCharacterManager.GetActiveCharAP() == 0)
        {
            CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveCharGO().transform.position + Vector3.up * 1.8f, CText.GetText("CHAR_NOT_ENOUGH_AP"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1f);
            return;
        }

        //don't allow a char to call pop-up outside of turn mode (because of overkillers)
        if (show && !CTurnManager.IsTurnModeActive())
        {
            return;
        }

		// Controls are disabled while the panel shows. The empty-button path at 142 turns them
		// back on with the same id.
		CGamepadControls.EnableControls(!show, 122u);

        if (show && CLevelSpotSelection.IsActive())
        {
            CGUICtrlHints.HideCtrlHint();
            CLevelSpotSelection.Deactivate(false);
        }
        if (show)
        {
            if (!s_Instance.m_PanelVisible || buttonGrpIdx != s_Instance.m_LastPanelButtonGrp)
            {
				if (CTools.PlayedOnComputer())
				{
					// The scale is applied only on a computer.
					s_Instance.m_Transform.localScale = s_Instance.m_InitScale * 1.1f;
				}

				if( CCharDestGhost.GhostActive() ) {
					CCharDestGhost.ShowGhost( false, Vector2.zero, false );
				}
				s_Instance.gameObject.SetActive(true);
				if (CGUIEnemyPanel.IsPanelVisible())
				{
					CGUIEnemyPanel.ToggleEnemyCharPanel(false, null, true);
				}
				// The group is stored before filtering. If nothing is valid, m_PanelVisible stays
				// false, so a later show of the same group is not blocked by the check at 85.
				s_Instance.m_LastPanelButtonGrp = buttonGrpIdx;
				HideAllVisibleButtons();
				// These flags are written before StoreValidButtonsToList runs below.
				CConditions.Set("ActCharHasUsableItemInInv", CCharacterManager.GetActiveChar().GetInventoryComponent().HasUsableItems());
				bool b = CCharacterManager.GetActiveChar().GetCharDataComponent().GetRemoveMineLayed() != null;
				CCharacterManager.GetActiveChar().GetWeaponManagerComponent().SetWeaponConditions();
				CConditions.Set("ActCharLaidRemoteMine", b);
				CConditions.Set("ActCharNotLaidRemoteMine", !b);
				CConditions.Set("ActCharNotInCoverState", CCharacterManager.GetActiveChar().GetStateManagerComponent().GetCurrentSpecialState() != ESpecialStates.EXTRA_COVER);
				CCharToCharInteraction.EvaluateNearCharsInteractions(CCharacterManager.GetActiveCharTransform().position, CCharacterManager.GetActiveChar(), true, true);
				
				int buttonCount = StoreValidButtonsToList(buttonGrpIdx);
				// When no button is valid, the player gets a warning. If the panel was already
				// open with another group, it animates closed; otherwise the object that was just
				// activated is switched off again.
				if (buttonCount == 0)
				{
					CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveChar(), CText.GetText("CHAR_NOT_ENOUGH_AP_OR_AMMO"), CGUIFlyOutText.EFlyOutTextType.WARNING, 1f);
					CGamepadControls.EnableControls(true, 122u);
					if (s_Instance.m_PanelVisible)
					{
						s_Instance.HidePanelAnim();
					}
					else
					{
						s_Instance.gameObject.SetActive(false);
					}
					return;
				}
				PositionVisibleButtons();
				s_Instance.m_Camera.enabled = false;
				s_Instance.m_Camera.enabled = true;
				// Paired with RemoveUpdateAfter in HidePanelAnimCor. Update and UpdateOnDemand do
				// nothing until m_ActiveChar is set just below.
				CCameraManager.AddUpdateAfter(s_Instance);

				s_Instance.m_ActiveChar = char1;
				s_Instance.m_ActiveCharTransform = s_Instance.m_ActiveChar.transform;
				s_Instance.m_PanelVisible = true;
				s_Instance.InitPanelAnim();
				s_Instance.m_PanelComp.enabled = true;
			}
		}
		else if (!show && s_Instance.m_PanelVisible)
		{
			s_Instance.HidePanelAnim();
		}

		// Reached only by calls that got past the early returns. Opening clears the selected enemy
		// and hides interaction icons. Closing clears the UI selection and re-evaluates nearby
		// interactions with the first flag set to false.
		if (show)
		{
			CCharacterManager.SetSelectedEnemy(null, false);
			CCharToCharInteraction.HideAllInteractionIcons();
		}
		else
		{
			UICamera.selectedObject = null;

			if (CCharacterManager.GetActiveChar())
			{
				CCharToCharInteraction.EvaluateNearCharsInteractions(CCharacterManager.GetActiveCharTransform().position, CCharacterManager.GetActiveChar(), false, true);
			}
		}

        // Every toggle that reaches this point hides the button hint instantly through a control
        // event.
        CControlEvents.ProcessControlEvents("HideButtonHintInst", 0, true, Vector3.zero, -1, string.Empty);
    }

    public static bool IsPanelVisible()
    {
        if (!s_Instance)
        {
            return false;
        }
        return s_Instance.m_PanelVisible;
    }

    private void InitPanelAnim()
    {
        StartCoroutine(InitPanelAnimCor());
    }

    IEnumerator InitPanelAnimCor()
    {
        m_ButtonHintBcg.color = Color.clear;

        Vector2 bcg_pos = Vector2.zero;
        // The background's size and position come from the visible button count. They are stored
        // so that ToggleButtonHintCor can tween back to them.
        m_BcgInitScale = (Vector3)GetBcgSizePos(m_VisibleButtons.Count, out bcg_pos);
        m_BcgInitPos = (Vector3)bcg_pos;


        m_ButtonHintBcg.gameObject.transform.localScale = m_BcgInitScale;
        m_ButtonHintBcg.gameObject.transform.localPosition = m_BcgInitPos;

        if (m_VisibleButtons.Count == 1)
        {
            m_BcgInitPos = (Vector3)bcg_pos;
        }

        // The background is set to transparent at 204 and fades to 0.8 alpha over 0.05 s.
        TweenColor.Begin(m_ButtonHintBcg.gameObject, 0.05f, new Color(1f, 1f, 1f, 0.8f));


        // The first pass makes sure every visible button has a UIButtonKeys. The second loop can
        // then link neighbours without hitting a missing component.
        for (int i = 0; i < m_VisibleButtons.Count; i++)
        {
            m_VisibleButtons[i].gameObject.SetActive(true);
            if (!m_VisibleButtons[i].gameObject.GetComponent<UIButtonKeys>())
            {
                m_VisibleButtons[i].gameObject.AddComponent<UIButtonKeys>();
            }
            Transform buttonBcgTr = m_VisibleButtons[i].transform.Find("Background");
            if (buttonBcgTr)
            {
				if(CGamepadControls.IsGamepadConnected())
				{
					buttonBcgTr.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.47058824f);
				}
				else
				{
					buttonBcgTr.GetComponent<UISprite>().color = Color.white;
				}
            }

            // Only group 1 gets darkened, pixel-perfect icons at depth 16.
            if (s_Instance.m_LastPanelButtonGrp == 1)
            {
                UISprite icon;
                icon = m_VisibleButtons[i].transform.Find("Icon").GetComponent<UISprite>();
                icon.MakePixelPerfect();
                icon.depth = 16;
                icon.transform.localScale *= 1f;
                icon.color = new Color(0f, 0f, 0f, 0.65f);
            }
        }

        for (int i = 0; i < m_VisibleButtons.Count; i++)
        {
            m_VisibleButtons[i].gameObject.SetActive(true);
            UIButtonKeys keys = m_VisibleButtons[i].gameObject.GetComponent<UIButtonKeys>();

            if (m_VisibleButtons[i].m_TiedToInvItem)
            {
                m_VisibleButtons[i].RefreshInfoText();
            }

            // With a gamepad, the first button starts selected. Every other button is explicitly
            // not selected.
            if (i == 0 && CGamepadControls.IsGamepadConnected())
            {
                keys.startsSelected = true;
            }
            else
            {
                keys.startsSelected = false;
            }
            // Index 0 gets no left link here. Right links wrap around, so with 3 buttons right
            // goes 0→1, 1→2, 2→0 and left goes 1→0, 2→1.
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
            Transform iconTr = m_VisibleButtons[i].transform.Find("Icon");
            // Without a gamepad, the icon is set to 0.8 alpha, and each UIButtonColor that tweens
            // the icon is disabled, because IsGamepadConnected is false inside this branch.
            if (iconTr && !CGamepadControls.IsGamepadConnected())
            {
                iconTr.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.8f);
                var UIClrs = m_VisibleButtons[i].GetComponents<UIButtonColor>();
                foreach (UIButtonColor clr in UIClrs)
                {
                    if (clr.tweenTarget == iconTr.gameObject)
                    {
                        clr.enabled = CGamepadControls.IsGamepadConnected();
                    }
                }
            }
            m_VisibleButtons[i].gameObject.transform.localScale = m_ButtonInitScale;
        }

        // The caller only starts this coroutine when at least one button is valid, so index 0
        // exists.
        if (m_VisibleButtons[0])
        {
            UICamera.selectedObject = m_VisibleButtons[0].gameObject;
        }
        yield break;
    }

    private void HidePanelAnim()
    {
        StartCoroutine(HidePanelAnimCor());
    }

    /// <summary>
    /// Completes within the first step, with no waiting. Deactivating the object at the end also
    /// stops any of this component's coroutines still running, including a hint tween in progress.
    /// </summary>
    IEnumerator HidePanelAnimCor()
    {
        for (int i = 0; i < m_VisibleButtons.Count; i++)
        {
            m_VisibleButtons[i].gameObject.SetActive(false);
        }
        CCameraManager.RemoveUpdateAfter(s_Instance);
        m_PanelVisible = false;
        s_Instance.m_PanelComp.enabled = false;
        s_Instance.m_VisibleButtons.Clear();
        s_Instance.gameObject.SetActive(false);

        yield break;
    }

    public static void ToggleButtonHint(bool show, string hint_text, bool inst = false)
    {
        if (!s_Instance)
        {
            return;
        }

        // The instant path only disables the two labels. It leaves the background, m_HintVisible
        // and controller input as they are.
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

    private void ToggleButtonHintLoc(bool show, string hint_text)
    {
        StartCoroutine(ToggleButtonHintCor(show, hint_text));
    }

    IEnumerator ToggleButtonHintCor(bool show, string hint_text)
    {
        Vector2 adj_hint_bcg_pos = GetHintBcgPos(m_VisibleButtons.Count);

        if (show)
        {
            // Controller navigation on the GUI camera stays off while the hint is open, and is
            // switched back on at the end of the hide branch.
            GameObject.Find("_GUIHUD/GUICamera").GetComponent<UICamera>().useController = false;
            m_HintVisible = true;
            m_ButtonHintText.text = string.Empty;
            m_ButtonHintHeader.text = hint_text;
            m_ButtonHintHeader.enabled = true;
            m_ButtonHintText.enabled = true;
            m_ButtonHintHeader.color = new Color(1f, 1f, 1f, 0f);
            m_ButtonHintText.color = new Color(1f, 1f, 1f, 0f);
			// The header x comes from the button count. With 3 buttons it is -127 + 35 = -92.
			m_ButtonHintHeader.transform.localPosition = new Vector3(adj_hint_bcg_pos.x + 35f, 85f, -11.5f);
            TweenScale.Begin(m_ButtonHintBcg.gameObject, 0.05f, new Vector3(310f, 136f, 1f));
            // The background grows to 310×136 and shifts left by 22 minus 5 per button, so 7 units
            // with 3 buttons, plus 5 units down.
            TweenPosition.Begin(m_ButtonHintBcg.gameObject, 0.05f, new Vector3(m_BcgInitPos.x - (22 - m_VisibleButtons.Count * 5), m_BcgInitPos.y - 5f, 1f));
            yield return new WaitForSeconds(0.1f);
            TweenColor.Begin(m_ButtonHintHeader.gameObject, 0.3f, Color.white);
            TweenColor.Begin(m_ButtonHintText.gameObject, 0.3f, Color.white);
            yield return new WaitForSeconds(0.1f);
        }
        else
        {
            // Hiding fades the text out in 0.02 s, then returns the background to the size and
            // position stored on open over 0.2 s. Only after that are the labels disabled.
            TweenColor.Begin(m_ButtonHintHeader.gameObject, 0.02f, new Color(1f, 1f, 1f, 0f));
            TweenColor.Begin(m_ButtonHintText.gameObject, 0.02f, new Color(1f, 1f, 1f, 0f));
            yield return new WaitForSeconds(0.02f);
            TweenScale.Begin(m_ButtonHintBcg.gameObject, 0.2f, m_BcgInitScale);
            TweenPosition.Begin(m_ButtonHintBcg.gameObject, 0.2f, m_BcgInitPos);
            yield return new WaitForSeconds(0.2f);
            m_ButtonHintHeader.enabled = false;
            m_ButtonHintText.enabled = false;
            m_HintVisible = false;
            GameObject.Find("_GUIHUD/GUICamera").GetComponent<UICamera>().useController = true;
        }

        yield break;
    }

    public static bool IsHintVisible()
    {
        // Requires s_Instance to be set.
        return s_Instance.m_HintVisible;
    }

    /// <summary>
    /// Buttons are spaced 56 units apart and centred on x = 0, so 3 buttons sit at -56, 0 and 56.
    /// Counts outside 1–5 give (0,0).
    /// </summary>
    private static Vector2 GetButtonPos(int butt_idx, int butt_count)
    {
        int off = 28;

        Vector2 but_pos = Vector3.zero;

        switch (butt_count)
        {
            case 1:
                but_pos = new Vector2(0, 0);
                break;
            case 2:
                but_pos = new Vector2((-off + (butt_idx * (off * 2))), 0);
                break;
            case 3:
                but_pos = new Vector2((-2 * off + (butt_idx * (off * 2))), 0);
                break;
            case 4:
                but_pos = new Vector2((-3 * off + (butt_idx * (off * 2))), 0);
                break;
            case 5:
                but_pos = new Vector2((-4 * off + (butt_idx * (off * 2))), 0);
                break;
        }

        return but_pos;
    }

    /// <summary>
    /// Counts outside 1–5 return (0,0). For 1–5, y is always -47.
    /// </summary>
    private static Vector2 GetHintBcgPos(int butt_count)
    {
        Vector2 hint_pos = Vector2.zero;

        switch (butt_count)
        {
            case 1:
                hint_pos = new Vector2(-58, -47f);
                break;
            case 2:
                hint_pos = new Vector2(-92, -47f);
                break;
            case 3:
                hint_pos = new Vector2(-127, -47f);
                break;
            case 4:
                hint_pos = new Vector2(-162, -47f);
                break;
            case 5:
                hint_pos = new Vector2(-197, -47f);
                break;
        }

        return hint_pos;
    }
    /// <summary>
    /// Hides the buttons from the previous show before the list is rebuilt.
    /// </summary>
    private static void HideAllVisibleButtons()
    {
        foreach (CGUIButton button in s_Instance.m_VisibleButtons)
        {
            button.gameObject.SetActive(false);
        }
    }
    private static int StoreValidButtonsToList(int buttonGrpIdx)
    {
        s_Instance.m_VisibleButtons.Clear();

        for (int i = 0; i < s_Instance.m_Buttons.Length; i++)
        {
            if (s_Instance.m_Buttons[i].IsButtonValid(buttonGrpIdx))
            {
                s_Instance.m_VisibleButtons.Add(s_Instance.m_Buttons[i]);
            }
        }
        // List.Sort is not stable, so buttons with equal m_ButtonSortIndex can appear in any
        // order.
        s_Instance.m_VisibleButtons.Sort((CGUIButton but1, CGUIButton but2) => { return but1.m_ButtonSortIndex.CompareTo(but2.m_ButtonSortIndex); });

        return s_Instance.m_VisibleButtons.Count;
    }

    private static void PositionVisibleButtons()
    {
        for (int index = 0; index < s_Instance.m_VisibleButtons.Count; index++)
        {
            // Positions depend on both the index and the total count, so this must run after the
            // list is final.
            s_Instance.m_VisibleButtons[index].transform.localPosition = (Vector3)GetButtonPos(index, s_Instance.m_VisibleButtons.Count);
        }
    }

    // called when generating new inventory item prefabs to keep track of enum <-> prefab reference links for all active-char panel buttons
    public static void CorrectButtonPrefabLinks(GameObject go)
    {
        if (!s_Instance)
        {
            return;
        }

        // Matching is by GameObject name. Every button whose non-empty tied name equals go.name is
        // relinked to go's CInvItemDef.
        foreach (CGUIButton button in s_Instance.m_Buttons)
        {
            if (!string.IsNullOrEmpty(button.m_TiedToInvItemName) && button.m_TiedToInvItemName == go.name)
            {
                button.m_TiedToInvItem = go.GetComponent<CInvItemDef>();
            }
        }
    }

}
