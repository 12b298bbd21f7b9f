using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//----------------------------------------------------------	
public class CGUIButton : MonoBehaviour
{
	//----------------------------------------------------------	
	public bool 	m_Disabled 					= false;
	public bool 	m_LogMyEvents 				= false;
	
	public string	m_ValidCondition			= null;		// when set in the editor these are conditions that have to be met for the button to be clickable
	
	public bool 	m_OnlyInDebug				= false;
	
	public string  	m_ClickEvent;			// control event that will be fired when button is clicked
	public string  	m_PressEvent;			// control event that will be fired when button is clicked and held down
	public string  	m_HeldEvent;			// control event that will be fired when button is clicked and HELD DOWN FOR A WHILE
	public string  	m_HeldReleaseEvent;		// control event that will be fired when button that was HELD DOWN FOR A WHILE is released
	
	public string  	m_HintText;				// hint text, which will be shown when button is clicked and HELD DOWN FOR A WHILE
	public int		m_HintTextTypeIdx			= 0;
	private bool 	m_HintShown 				= false;
	
	private bool 	m_IsInitFrame 				= true;
	public int 		m_EventIdx 					= 0;		// data for events (usually control event index)

	public string 	m_InitBasedOnRegistry 		= string.Empty;
	public bool		m_InitBasedOnRegistryDefault = false;

	UILabel 		m_Label;

	private bool 	m_IsPressed 				= false;
	private bool 	m_IsHeld 					= false;
	
	/// <summary>
	/// Hold is detected 0.3s after a press. Clicks, holds and checkbox changes within 0.25s of the
	/// last event this button fired are dropped; new presses use a 0.5s gap instead.
	/// </summary>
	private float 	m_TimeToConsiderHold 		= 0.3f;
	private float 	m_MinClickDelay 			= 0.25f;
	
	private float 	m_LastTimeEventFired 		= 0.0f;
	
	public int		m_APCost					= 0;
	public int		m_ButtonGroupIdx			= 0;

	UILabel 		m_InfoText;
	public EAbilities	m_InitAbility	= EAbilities.INVALID;		// if set, we'll show the chance of success for this particular ability

	public string	m_TiedToInvItemName			= null;
	public CInvItemDef m_TiedToInvItem			= null;

	UISprite		m_APCost1;
	UISprite		m_APCost2;
	
	public int		m_ButtonSortIndex			= 0;		// whatever this button does should get executed in this sorting order
	
	//----------------------------------------------------------	
	void Awake()
	{
		// Inactive objects never get Start, so a debug-only button in a release build also never
		// subscribes to any input event.
		if (m_OnlyInDebug && !Debug.isDebugBuild)
		{
			gameObject.SetActive(false);
			return;
		}
		
		Transform label_transform = this.transform.Find("Label");
		if (label_transform != null)
			m_Label = label_transform.gameObject.GetComponent<UILabel>();

		// Only APCost1 is checked: a button with an APCost1 child must also have APCost2 and
		// InfoText children, or Find returns null and this throws.
		if(transform.Find("APCost1"))
		{
			m_APCost1 = transform.Find("APCost1").gameObject.GetComponent<UISprite>();
			m_APCost1.enabled = false;
			m_APCost2 = transform.Find("APCost2").gameObject.GetComponent<UISprite>();
			m_APCost2.enabled = false;
			m_APCost1.depth = 14;
			m_APCost2.depth = 14;
			m_APCost1.color = new Color(1, 1, 1, 0.6f);
			m_APCost2.color = new Color(1, 1, 1, 0.6f);

			// One sprite per AP point, capped at two: a cost of 3 still shows two sprites.
			if(m_APCost > 0)
			    m_APCost1.enabled = true;
			if(m_APCost > 1)
			    m_APCost2.enabled = true;

			m_InfoText = transform.Find("InfoText").gameObject.GetComponent<UILabel>();

			if(m_InfoText)
			{
				m_InfoText.enabled = false;
				m_InfoText.color = Color.white;
			}
		}
	}

	//----------------------------------------------------------	
	void Start()
	{
		// A checkbox only restores its saved state here and gets none of the click, press or hover
		// listeners below.
		UIToggle checkbox = this.gameObject.GetComponent<UIToggle>();
		if(checkbox)
		{
			// assign the righ state
			checkbox.value = CTools.RestoreBool(m_InitBasedOnRegistry, m_InitBasedOnRegistryDefault);
		}
		else
		{
			// Only an empty string counts as unset here; a null event name still subscribes.
			if (m_ClickEvent != string.Empty)
			{
				UIEventListener.Get(gameObject).onClick += Clicked;
			}
			if (m_PressEvent != string.Empty || m_HeldEvent != string.Empty || m_HintText != string.Empty)
			{
				UIEventListener.Get(gameObject).onPress += Pressed;
			}
			// Hover is wired up only on these desktop platforms.
			if (Application.platform == RuntimePlatform.WindowsEditor || 
				Application.platform == RuntimePlatform.WindowsPlayer ||
				Application.platform == RuntimePlatform.LinuxPlayer ||
				Application.platform == RuntimePlatform.OSXPlayer)
			{
				if (m_HeldEvent != string.Empty || m_HintText != string.Empty)
				{
					UIEventListener.Get(gameObject).onHover += Hover;
				}
			}
		}
		
		// Pressed, Clicked and CheckBoxClickedNew ignore input until this point.
		m_IsInitFrame = false;
	}
	
	//----------------------------------------------------------
	public void RefreshInfoText()
	{
		if(m_InfoText)
		{
			if(m_TiedToInvItem) 
			{
				int item_count = CCharacterManager.GetActiveChar().GetInventoryComponent().GetItemCount(m_TiedToInvItem);
				
				if(item_count > 0)
				{
	                m_InfoText.color 			= new Color(1, 1, 1, 0.6f);
	                m_InfoText.effectStyle 		= UILabel.Effect.Shadow;
	                m_InfoText.text 			= "" + item_count;
	                m_InfoText.enabled = true;
				}
				else 
				{
	                m_InfoText.enabled = false;
				}
			}
			else if(m_InitAbility != EAbilities.INVALID) 
			{
				float chance = CCombatMath.GetAbilityProb(m_InitAbility, CCharacterManager.GetActiveChar(), CCharacterManager.GetSelectedEnemy());

				m_InfoText.text = "" + Mathf.RoundToInt(chance * 100) + "%";
				m_InfoText.enabled = true;
			}
		}
	}
	
	//----------------------------------------------------------	
	void Hover(GameObject sender, bool state)
	{
	}
	
	//----------------------------------------------------------	
	void Pressed(GameObject sender, bool state)
	{
		if (!CInput.NGUIButtonsEnabled())
			return;
		
		if (m_Disabled)
			return;

		CControls.ResetLastUserInputTime();
		
		// Only new presses are throttled; releases always pass, so m_IsPressed and m_IsHeld can
		// still be cleared.
		if (state && Time.realtimeSinceStartup - m_LastTimeEventFired < 0.5f)
			return;
		
		if (!m_IsInitFrame)
		{
			if (state)
			{
				// Cleared on every new press; otherwise one shown hint would swallow every later
				// click.
				m_HintShown = false;
				
				m_IsPressed = true;
				if (m_PressEvent != string.Empty)
				{
					m_LastTimeEventFired = Time.realtimeSinceStartup;
					CControlEvents.ProcessControlEvents(m_PressEvent, m_EventIdx, state, Vector3.zero, CCharacterManager.GetActiveCharIdx(), string.Empty);
				}
				if (m_HeldEvent != string.Empty || m_HintText != string.Empty)
				{
					// Cancels the timer from an earlier press so only one hold check is pending.
					// This also stops any other coroutine on this component.
					StopAllCoroutines();
					StartCoroutine(CheckHoldTime(m_TimeToConsiderHold, sender));
				}
			}
			else
			{
				m_IsPressed = false;
				// A release after a hold hides the hint and fires the release event with state
				// false.
				if (m_IsHeld)
				{
					m_IsHeld = false;
					
					if (m_HintText != string.Empty)
						CControlEvents.ProcessControlEvents("HideButtonHint", m_HintTextTypeIdx, true, Vector3.zero, -1, string.Empty);
					if (m_HeldReleaseEvent != string.Empty)
					{
						m_LastTimeEventFired = Time.realtimeSinceStartup;
						CControlEvents.ProcessControlEvents(m_HeldReleaseEvent, m_EventIdx, state, Vector3.zero, CCharacterManager.GetActiveCharIdx(), string.Empty);
					}
				}
			}
		}
	}
	
	//----------------------------------------------------------	
	void Clicked(GameObject sender)
	{
		if (!CInput.NGUIButtonsEnabled())
		{
			// When NGUI buttons are off, a click still gets through while the datapad is up, and
			// it turns the buttons back on.
			if (CGUIDatapad.IsDatapadActive())
				CInput.EnableNGUIButtons(true, true);
			else	
				return;
		}

		if (m_Disabled)
			return;
		
		// Any click hides both hint types, 0 and 1.
		CControlEvents.ProcessControlEvents("HideButtonHintInst", 0, true, Vector3.zero, -1, string.Empty);
		CControlEvents.ProcessControlEvents("HideButtonHintInst", 1, true, Vector3.zero, -1, string.Empty);
		
		// we have to support the PC crap with held mouse button thing
		if (UICamera.currentTouchID == -2)
		{
			// Touch ID -2 is NGUI's right mouse button. It only shows the hint and never fires the
			// click event, even when there is no hint text.
			if (m_HintText != string.Empty)
			{
				CControlEvents.ProcessControlEvents("ShowButtonHint", m_HintTextTypeIdx, true, Vector3.zero, -1, CText.GetText(m_HintText));
				m_HintShown = true;
			}
			
			return;
		}
		
		CControls.ResetLastUserInputTime();
		
		if (Time.realtimeSinceStartup - m_LastTimeEventFired < m_MinClickDelay)
			return;
		
		// A hint shown by a hold swallows the click that NGUI sends on release, so a long press
		// never also clicks.
		if (!m_IsInitFrame && !m_HintShown)
		{
			if(CCharacterManager.GetActiveChar() && m_APCost > CCharacterManager.GetActiveCharAP() && m_APCost > 0)
			{
				CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveChar(), CText.GetText("CHAR_NOT_ENOUGH_AP"), CGUIFlyOutText.EFlyOutTextType.WARNING, 1.0f);
				return;
			}
			else
			{
				// The AP cost overwrites m_EventIdx for good, so a cost of 2 sends index 2 on this
				// and every later click.
				if(m_APCost > 0) m_EventIdx = m_APCost;

				m_LastTimeEventFired = Time.realtimeSinceStartup;
				CControlEvents.ProcessControlEvents(m_ClickEvent, m_EventIdx, false, Vector3.zero, CCharacterManager.GetActiveCharIdx(), string.Empty);
			}
		}
	}
	
	//----------------------------------------------------------	
	private void ButtonHeld(GameObject sender)
	{
		if (!CInput.NGUIButtonsEnabled())
			return;
		
		if (m_Disabled)
			return;
		
		CControls.ResetLastUserInputTime();
		if (Time.realtimeSinceStartup - m_LastTimeEventFired < m_MinClickDelay)
			return;
		
		// Set before firing, so the next release takes the held-release path even if no held event
		// is defined.
		m_IsHeld = true;
		
		if (m_HintText != string.Empty)
		{
			CControlEvents.ProcessControlEvents("ShowButtonHint", m_HintTextTypeIdx, true, Vector3.zero, -1, CText.GetText(m_HintText));
			m_HintShown = true;
		}
		
		if (m_HeldEvent != string.Empty)
		{
			m_LastTimeEventFired = Time.realtimeSinceStartup;
			CControlEvents.ProcessControlEvents(m_HeldEvent, m_EventIdx, true, Vector3.zero, CCharacterManager.GetActiveCharIdx(), string.Empty);
		}
	}
	
	//----------------------------------------------------------	
	public void CheckBoxClicked()
	{
		// it seems that the NGUI event is fired first (that's what the UIToggle uses, onChange as well)
		// so we can test the current state after the event and figure out the state we had before
		// we do it this way instead of relying on !current_state because of the registry saving
		// if we're using registry save, there can be times when the state is not reflected in 
		// the control, e.g. - the top level thing is off, we just toggle the one at the bottom...
		// so the registry data is restored, but even though the current value of the button appears as
		// true, the state isn't.

		CheckBoxClickedNew(UIToggle.current.value);
	}
	
	//----------------------------------------------------------	
	private void CheckBoxClickedNew(bool curr_state)
	{
		// The checkbox passes its value after the toggle, and that value is sent as the event
		// state.
		if (m_Disabled)
			return;
		
		if (!CInput.NGUIButtonsEnabled())
			return;
		
		if (Time.realtimeSinceStartup - m_LastTimeEventFired < m_MinClickDelay)
			return;
		
		if (!m_IsInitFrame)
		{
			// we should not get m_IsInitFrame==true, but just in case, we'll check it again
			if (m_LogMyEvents && Debug.isDebugBuild)
				Debug.Log("CheckBoxClicked, fires event: " + m_ClickEvent);
			
			m_LastTimeEventFired = Time.realtimeSinceStartup;
			CControlEvents.ProcessControlEvents(m_ClickEvent, m_EventIdx, curr_state, Vector3.zero, CCharacterManager.GetActiveCharIdx(), string.Empty);
		}
	}
	
	//----------------------------------------------------------	
	IEnumerator CheckHoldTime(float time, GameObject sender)
	{
		// WaitForSeconds follows Time.timeScale, while the throttles use realtimeSinceStartup.
		yield return new WaitForSeconds (time);
		
		if (m_IsPressed)
			ButtonHeld(sender);
	}
	
	//----------------------------------------------------------	
	IEnumerator CheckHoverTime(float time, GameObject sender)
	{
		yield return new WaitForSeconds (time);
	}
	
	//----------------------------------------------------------	
	public void EnableButton(bool enabled, bool fade = false)
	{
		// The collider is always switched, but the color only changes when fade is set: white when
		// enabled, 0.2 alpha when disabled.
		Color toColor = Color.white;
		collider.enabled = enabled;
		
		if (fade)
		{
			if (!enabled)
			{
				toColor = new Color(1, 1, 1, 0.2f);
			}
			TweenColor.Begin(gameObject, 0.3f, toColor);
			if (m_Label != null)
				TweenColor.Begin(m_Label.gameObject, 0.3f, toColor);
		}
	}
	
	//----------------------------------------------------------	
	public void EnableButtonColor(bool enabled, Color color, bool fade = false)
	{
		Color toColor = color;
		collider.enabled = enabled;
		
		if (fade)
		{
			TweenColor.Begin(gameObject, 0.3f, toColor);
			if (m_Label != null)
				TweenColor.Begin(m_Label.gameObject, 0.3f, toColor);
		}
	}
	
	//----------------------------------------------------------	
	public void SetLabelText(string text)
	{
		if (m_Label != null)
		{
			m_Label.text = text;
		}
	}
	
	//----------------------------------------------------------	
	public bool IsButtonValid(int buttonGrpIdx = 0)
	{
		// Checks run in this order. A button from another group is invalid even when affordable,
		// and an empty condition counts as met.
		if((m_APCost > 0) && (m_APCost > CCharacterManager.GetActiveCharAP()))
			return false;

		if(m_TiedToInvItem != null) 
		{
			if(CCharacterManager.GetActiveChar().GetInventoryComponent().GetItemCount(m_TiedToInvItem) < 1)
				return false;
		}
		
		if (buttonGrpIdx != m_ButtonGroupIdx)
			return false;
		
		if (!string.IsNullOrEmpty(m_ValidCondition) && !CConditions.IsTrue(m_ValidCondition))
		    return false;
		
		return true;
	}
}
