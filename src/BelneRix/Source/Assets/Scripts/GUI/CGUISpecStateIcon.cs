/*
 * Floating icon above one operator's head that shows that operator's current special state. Start
 * waits frame by frame until the operator at idx exists, and RefreshSpecStateIcon does nothing
 * before then. A refresh acts only when the state changes. A shown state registers the icon with
 * the camera manager so that UpdateOnDemand moves it to the head's screen position. NONE or
 * OVERWATCH hide the icon and unregister it.
 */
using UnityEngine;
using System.Collections;

public class CGUISpecStateIcon : MonoBehaviour, IOnDemandUpdate 
{
	public int idx;	

	private ESpecialStates m_LastSpecialState;
	
	private Transform m_Transform;
	
	private CCharacter m_ParentChar;

	private Transform m_ParentCharHeadTransform;
	
	private UISprite m_SpecialStateIcon;

	IEnumerator Start()
	{
		m_Transform = transform;
		
		while(!CCharacterManager.GetOperatorForIdx(idx))
		{
			yield return 0;
		}
		
		m_ParentChar = CCharacterManager.GetOperatorForIdx(idx);
		m_SpecialStateIcon = gameObject.GetComponent<UISprite>();
	}
	
	public static void RefreshSpecStateIcons() 	
	{
		CGUISpecStateIcon[] iconsArray = FindObjectsOfType(typeof(CGUISpecStateIcon)) as CGUISpecStateIcon[];
		
		foreach(CGUISpecStateIcon icon in iconsArray)
		{
			icon.RefreshSpecStateIcon();
		}
	}

	public void RefreshSpecStateIcon()
	{
		if(!m_ParentChar)
		{
			return;
		}

		ESpecialStates mNewSpecialState = m_ParentChar.GetStateManagerComponent().GetCurrentSpecialState();

		if(mNewSpecialState != m_LastSpecialState)
		{
			if(mNewSpecialState == ESpecialStates.NONE)
			{
				m_SpecialStateIcon.enabled = false;
				CCameraManager.RemoveUpdateAfter(this);
			}
			//Ignore overwatch icons
			else if(mNewSpecialState == ESpecialStates.OVERWATCH)
			{
				m_SpecialStateIcon.enabled = false;
				CCameraManager.RemoveUpdateAfter(this);
			}
			else
			{
				// EXTRA_COVER is the only state that sets a sprite; other shown states keep
				// whatever sprite the icon already had.
				if(mNewSpecialState == ESpecialStates.EXTRA_COVER)
				{
					m_SpecialStateIcon.spriteName = "Shield_w";
				}
				
				CCameraManager.AddUpdateAfter(this);
				
				m_SpecialStateIcon.enabled = true;
				m_SpecialStateIcon.color = new Color(1.0f,1.0f,1.0f, 0.0f);
				
				m_SpecialStateIcon.transform.localScale = new Vector3(3.0f,3.0f,1.0f);
				TweenColor.Begin(m_SpecialStateIcon.gameObject, 0.5f, new Color(1.0f,1.0f,1.0f, 0.75f));

				CGUIHUD.CacheFloatingObjects();
				CGUIHUD.UpdateFloatingHUDSize();
			}

			m_LastSpecialState = mNewSpecialState;
		}
	}
	
	public void UpdateOnDemand()
	{
		if(!m_ParentChar)
		{
			return;
		}
		
		Vector3 mPos = Vector3.zero;
		

		Camera mCurrCamera = CCameraManager.GetStrategyCamera().GetCameraComponent();
		Vector3 mCurrCameraForward = CCameraManager.GetStrategyCamera().GetForward();
		mCurrCameraForward.y = 0.0f;

		Vector3 mCharPos = m_ParentChar.GetHeadBonePosition() + Vector3.up * 0.75f;
		
			mPos = mCurrCamera.WorldToScreenPoint(mCharPos);
		
		// WorldToScreenPoint counts y up from the bottom, so subtracting the screen height
		// measures it down from the top as a negative value: height 768 and y 700 give -68. The
		// anchor point sits 0.75 units above the head bone.
		mPos.y = -CTools.GetScreenHeight(mCurrCamera)  + mPos.y;
		
		
			m_Transform.localPosition = new Vector3(mPos.x, mPos.y, mPos.z);
	}

	public void AddjustScaleAndPos(float scale)
	{
		if(m_ParentChar == null)
		{
			return;
		}
	
		// Size is relative to the 3,3,1 base, so scale 1 gives 4.5, 4.5, 1.5.
		gameObject.transform.localScale = new Vector3(3.0f, 3.0f, 1.0f) * scale * 1.5f;
	}
}
