/*
 * Drives a camera that follows a character's head bone and lets a horizontal touch drag turn it
 * sideways. After the drag ends it eases back to the character's facing. One instance is tracked
 * in a static field, set in Awake and cleared when disabled, and the static accessors report it. A
 * 3D panel shows the active operator's name and equipment, plus play statistics refreshed once a
 * second. The hide coroutine fades out, removes that panel and this camera, re-enables the
 * strategy camera and fades back in.
 */
using UnityEngine;
using System.Collections;

public class CHeadCam : MonoBehaviour
{
	static CHeadCam s_ActiveHeadCam;
	const float c_RotationReturnSpeed = 10.0f;

	Camera		m_Camera;
	Transform	m_Transform;
	Transform	m_HeadTransform;
	CCharacter	m_ParentChar;
	GameObject	m_3DUI;

	Vector3		m_HeadOffset = new Vector3( 0.0f, 0.15f, 0.0f );

	float m_RotY;
	bool m_RotationReturn = false;

	Vector2 m_TouchStart;
	Vector2 m_TouchDelta;

	void Awake()
	{
		s_ActiveHeadCam = this;
		m_Transform = transform;
	}

	void OnDisable()
	{
		s_ActiveHeadCam = null;
	}

	void Update()
	{
		// Until a head transform is set, the camera neither moves nor rotates.
		if( ! m_HeadTransform )
			return;

		// The position follows the head plus 0.15 upward but keeps the camera's own z, so only x
		// and y track the head.
		Vector3 targetPos = m_HeadTransform.position + m_HeadOffset;
		targetPos.z = m_Transform.position.z;
		m_Transform.position = targetPos;

		if( m_RotationReturn )
		{
			// Each frame removes realTimeDelta times 5 of the current yaw. For example, at 0.02
			// per frame a 30-degree yaw drops to 27. Below 0.1 it snaps to zero and the return
			// stops.
			m_RotY -= m_RotY * CRealtimeTiming.realTimeDelta * 5.0f;
			if( Mathf.Abs( m_RotY ) < 0.1f )
			{
				m_RotationReturn = false;
				m_RotY = 0.0f;
			}
		}

		Quaternion rot = m_ParentChar.transform.rotation;
		m_Transform.rotation = rot * Quaternion.Euler( 0.0f, m_RotY, 0.0f );
	}

	IEnumerator Init( CCharacter chr )
    {
		yield break;
    }

	IEnumerator HideCor()
	{
		// Waits until the primary mouse button is released, then lets the 0.25 s fade finish, so
		// the panel and camera are removed while the screen is black.
		while( Input.GetMouseButton( 0 ) )
			yield return null;
		CCameraFade.FadeToBlack( 0.25f );
		
		yield return new WaitForSeconds( 0.25f );
		
		CGUIHUD.ShowExitHeadCamModeButton( false );
		
		Destroy( s_ActiveHeadCam.m_3DUI );
		s_ActiveHeadCam.m_3DUI = null;
		s_ActiveHeadCam.m_HeadTransform = null;
		CCameraManager.GetStrategyCamCamComp().enabled = true;
		
		CGUIHUD.EnableHUDButtons( true );
		
		CCameraFade.FadeFromBlack( 1.0f );
		
		Destroy( s_ActiveHeadCam.gameObject );
		s_ActiveHeadCam = null;
	}

	public static void Hide()
	{
	}

	void SetTexts()
	{
		string charName = string.Empty;
		int currCharIdx = CCharacterManager.GetActiveCharIdx();
		// Character indices 0 to 3 select a localized full name; any other index leaves the name
		// empty.
		switch( currCharIdx )
		{
		case 0:		charName = CText.GetText( "OPERATOR_FULL_NAME_IAN" );	break;
		case 1:		charName = CText.GetText( "OPERATOR_FULL_NAME_MARCO" );	break;
		case 2:		charName = CText.GetText( "OPERATOR_FULL_NAME_STAN" );	break;
		case 3:		charName = CText.GetText( "OPERATOR_FULL_NAME_DEREK" );	break;
		}


		string equipText = string.Empty;

		CCharWeaponManager	charWpnMgr = m_ParentChar.GetWeaponManagerComponent();
		equipText += charWpnMgr.GetWeaponName();
					
		CCharInventory charInv = m_ParentChar.GetInventoryComponent();
		// Starts at slot 1, after the weapon name. Empty slots are left out, and a count above one
		// adds a suffix, e.g. three of an item gives "name 3x".
		for( int iItemIt = 1; iItemIt < charInv.GetTotalItemsInInv(); iItemIt++ )
		{
			int count;
			string itemIntName = charInv.GetSlotItemIntName( iItemIt, out count );
			if( count > 0 )
			{	
				equipText += "\n" + itemIntName;
				if( count > 1 )
					equipText += " " + count + "x";
			}

		}

		m_3DUI.transform.Find( "Panel/LabelName" ).gameObject.GetComponent<UILabel>().text = charName;
		m_3DUI.transform.Find( "Panel/LabelNameShadow" ).gameObject.GetComponent<UILabel>().text = charName;
		m_3DUI.transform.Find( "Panel/LabelDesc" ).gameObject.GetComponent<UILabel>().text = equipText;
		m_3DUI.transform.Find( "Panel/LabelDescShadow" ).gameObject.GetComponent<UILabel>().text = equipText;
	}

	IEnumerator RefreshStatTexts()
	{
		string statsText = string.Empty;
		// Refreshes once a second for as long as the panel exists.
		while( m_3DUI )
		{
			CLevelInit.RefreshTimePlayedStat();

			statsText = string.Empty;
			statsText += string.Empty + CText.GetText( "STATS_TIME_PLAYED" ) + ": " + CStats.GetStatValInString( EStats.TIME_PLAYED, true );
			statsText += "\n" + CText.GetText( "STATS_TURNS_PLAYED" ) + ": " + CStats.GetStatValInString( EStats.TURNS_PLAYED, false );
			statsText += "\n" + CText.GetText( "STATS_ACCURACY" ) + ": " + CStats.GetStatValInString( EStats.OPERATORS_ACCURACY, false );
			statsText += "\n" + CText.GetText( "STATS_ENM_KILLED" ) + ": " + CStats.GetStatValInString( EStats.OPERATORS_ENEMIES_KILLED_TOTAL, false );

			m_3DUI.transform.Find( "Panel/LabelStats" ).gameObject.GetComponent<UILabel>().text = statsText;
			m_3DUI.transform.Find( "Panel/LabelStatsShadow" ).gameObject.GetComponent<UILabel>().text = statsText;

			yield return new WaitForSeconds( 1.0f );
		}
	}

	public static void InitHeadCam( CCharacter chr )
	{
	}

	public static bool IsHeadCamActive()
	{
		return s_ActiveHeadCam != null;
	}

	public static CHeadCam GetActiveHeadCam() { return s_ActiveHeadCam; }

	public static CCharacter GetHeadCamActiveChar()
	{
		if( ! s_ActiveHeadCam )
			return null;
		return s_ActiveHeadCam.m_ParentChar;
	}

	public void StartRotation( Vector2 touchPos )
	{
		m_TouchStart = touchPos;
		m_TouchDelta = new Vector2( m_RotY * c_RotationReturnSpeed, 0.0f );
		// Starting a drag cancels any return in progress.
		m_RotationReturn = false;
	}

	public void Rotate( Vector2 touchPos )
	{
		m_TouchDelta = touchPos - m_TouchStart;
		// The yaw is set absolutely from the drag since StartRotation, one degree per 10 units of
		// horizontal movement, so 50 units gives 5 degrees.
		m_RotY = m_TouchDelta.x / c_RotationReturnSpeed;
	}

	public void FinishRotation()
	{
		// Update then eases the yaw back to zero.
		m_RotationReturn = true;
	}
}
