using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CGUIEndTurn : MonoBehaviour {

	public UILabel m_TurnAnnouncement;
	public UILabel m_TurnAnnouncementInfo;
	public CGUIButton m_EndTurnButton;
	private static CGUIEndTurn s_Instance;

	public GameObject m_EndTurnXboxButtImg;
	public GameObject m_EndTurnPS3ButtImg;

	void Awake()
	{
		s_Instance = this;
		// ShowGamepadButtImg later decides which platform image appears.
		m_EndTurnXboxButtImg.SetActive( false );
	}

	void Start()
	{
		// okay, this is disgusting... I know
		// Normally the end turn button is in a mid-level on the in-game gui (ABOVE the radar and populated as the radar minimizes for the go UI)
		// I duped that button down to the level below (behind the radar) so I can have one in the small UI and still control it's behavior for the small UI
		// there is no way to do this with states since they are different objects
		if( CGUIHUD.LargeGUINeeded() )
		{
			// With the large GUI, the duplicated button is brought to full scale at a fixed spot.
			m_EndTurnButton.transform.localScale = Vector3.one;
			m_EndTurnButton.transform.localPosition = new Vector3( -134.0f, 36.0f, 0.0f );
		}
	}

	public static void ResetStaticVars ()
	{
		s_Instance = null;
	}


	public static void ShowTurnAnnouncement( bool player_turn )
	{
		s_Instance.ShowTurnAnnouncementLoc( player_turn );
	}

	void ShowTurnAnnouncementLoc( bool player_turn )
	{
		StartCoroutine( ShowTurnAnnouncementCor( player_turn ) );
	}

	void TurnAnnouncementDone( AnimationEvent animEvent )
	{
	}

	public static void SetTurnAnnouncementText( string text )
	{
		if( s_Instance.m_TurnAnnouncement ) s_Instance.m_TurnAnnouncement.text = text;
	}
	
	IEnumerator ShowTurnAnnouncementCor( bool player_turn )
	{
		if(player_turn)
		{
			s_Instance.m_TurnAnnouncement.text = CText.GetText( "ANNOUNCEMENT_PLAYERS_TURN" );
			s_Instance.m_TurnAnnouncementInfo.text = CText.GetText( "ANNOUNCEMENT_GAME_SAVED" );
			// The info text starts clear and fades to half alpha alongside the headline.
			s_Instance.m_TurnAnnouncementInfo.color = Color.clear;
		}
		else
		{
			s_Instance.m_TurnAnnouncement.text = CText.GetText( "ANNOUNCEMENT_ENEMYS_TURN" );
			s_Instance.m_TurnAnnouncementInfo.text = string.Empty;
		}

		s_Instance.m_TurnAnnouncement.color = Color.clear;
		s_Instance.m_TurnAnnouncement.GetComponent<Animation>().Play("TurnAnnounceMoveIn");

		TweenColor.Begin( s_Instance.m_TurnAnnouncementInfo.gameObject, 1f, new Color(1f, 1f, 1f, 0.5f) );

		yield return new WaitForSeconds( 0.5f );

		TweenColor.Begin( s_Instance.m_TurnAnnouncement.gameObject, 1f, new Color(1f, 1f, 1f, 0.35f) );

		// On the enemy's turn the sequence ends here, so the headline stays until
		// HideTurnAnnouncement runs.
		if( player_turn == false ) yield break;

		yield return new WaitForSeconds( 1f );

		TweenColor.Begin( s_Instance.m_TurnAnnouncementInfo.gameObject, 1f, Color.clear );

		// Timeline: move-in at 0s, headline fades to 35% alpha at 0.5s, info fades out and
		// move-out starts at 1.5s.
		StartCoroutine( HideTurnAnnouncementCor() );
	}

	public static void HideTurnAnnouncement()
	{
		s_Instance.HideTurnAnnouncementLoc();
	}
	
	void HideTurnAnnouncementLoc()
	{
		StartCoroutine( HideTurnAnnouncementCor() );
	}

	IEnumerator HideTurnAnnouncementCor()
	{
		s_Instance.m_TurnAnnouncement.GetComponent<Animation>().Play("TurnAnnounceMoveOut");

		TweenColor.Begin( s_Instance.m_TurnAnnouncement.gameObject, 1f, new Color(1f, 1f, 1f, 0f) );

		yield return new WaitForSeconds( 0.5f );
	}
	
	public static void ToggleEndTurnButtBlinking( bool blink )
	{
	}

	public static void ShowEndTurnButton ( bool show )
	{
		// don't show it
		if( show && CTurnManager.GetCurrState() == ETurnState.ENM_ACTION_UNDERWAY ) return;
		if( show && CGUIHUD.IsMissionEndTextVisible() ) return;

		s_Instance.m_EndTurnButton.gameObject.SetActive( show );
	}

	public static void ToggleNextTurnButton( bool enable, bool fade )
	{

	}

	public static void ShowGamepadButtImg( bool show )
	{
		// Both images are hidden first so at most one is on: PS3 on that platform, Xbox everywhere
		// else.
		s_Instance.m_EndTurnPS3ButtImg.SetActive( false );
		s_Instance.m_EndTurnXboxButtImg.SetActive( false );
		if( Application.platform == RuntimePlatform.PS3 )
			s_Instance.m_EndTurnPS3ButtImg.SetActive( show );
		else
			s_Instance.m_EndTurnXboxButtImg.SetActive( show );
	}
}
