/*
 * Draws pulsing map markers for characters on the datapad. ShowCharDots makes one marker for each
 * operator who is not sleeping and one for each known terrorist. Each marker is a prefab coloured
 * by character type and parented under a GUI anchor. Start registers the marker with the camera
 * manager, which calls UpdateOnDemand to project the character through the map camera. RemoveDots
 * unregisters and destroys every marker.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGUIDatapadCharDot : MonoBehaviour, IOnDemandUpdate {

	public Vector3 pos = new Vector3();

	/// <summary>
	/// Holds every marker CreateCharDot has made; it is used to skip characters that already have
	/// one and to tear them all down.
	/// </summary>
	private static List<CGUIDatapadCharDot> s_CreatedDots = new List<CGUIDatapadCharDot>();

	
	private Transform m_Transform;
	private Transform m_ParentTransform;
	private CCharacter m_ParentChar;

	private Color m_FriendlyColor = new Color( 0.7f, 1f, 0.7f, 1f );
	private Color m_EnemyColor = new Color( 1f, 0.7f, 0.7f, 1f );
	private Color m_DotColor;

	void Start () {

		CCameraManager.AddUpdateAfter( this );
	}

	/// <summary>
	/// Civilians are white with a 2 s tween, the team is green with 1 s, and anyone else is red
	/// with 0.5 s, or dark red when remembered_position is set. The prefab must carry a TweenColor.
	/// </summary>
	void Init( CCharacter character, bool remembered_position )
	{
		m_Transform = transform;
		m_ParentChar = character;
		m_ParentTransform = character.gameObject.transform;
		this.enabled = true;

		float pingpongTime = 0f;

		if( m_ParentChar.GetCharType() == ECharType.CIVILIAN )
		{
			m_DotColor = Color.white;
			pingpongTime = 2f;
		}
		else if( m_ParentChar.GetCharType() == ECharType.TEAM )
		{
			m_DotColor = m_FriendlyColor;
			pingpongTime = 1f;
		}
		else
		{
			if( remembered_position == true ) // if we remember where this character is, but we don't actually see them
			{
				m_DotColor = new Color( 0.5f, 0, 0f, 1f);
			}
			else
			{
				m_DotColor = m_EnemyColor;
			}

			pingpongTime = 0.5f;
		}

		TweenColor tween = gameObject.GetComponent<TweenColor>();
		tween.from = new Color( m_DotColor.r, m_DotColor.g, m_DotColor.b, 0.35f );
		tween.to = m_DotColor;
		tween.style = UITweener.Style.PingPong;
		tween.duration = pingpongTime;
		tween.enabled = true;
	}

	public  void UpdateOnDemand ()
	{
		if( CGUIDatapad.IsDatapadActive() == false ) return;

		Camera mapCam = CCameraManager.GetMapCamera();
		Vector3 screenPos = Vector3.zero;
		screenPos = mapCam.WorldToScreenPoint( m_ParentTransform.position );

		m_Transform.localScale = new Vector3( 15f, 15f, 0f );

		// Screen y counts up from the bottom, but the anchor is top-left, so the screen height is
		// subtracted: y 100 on a 768-high screen becomes -668.
		screenPos.y = -CTools.GetScreenHeight( mapCam ) + screenPos.y;
		m_Transform.localPosition = screenPos;
	}

	public static void ShowCharDots()
	{
		List<CCharacter> operators = CCharacterManager.GetOperatorsList();

		foreach( CCharacter character in operators )
		{
			if( character.GetCurrState() != ECharStates.SLEEPING )
			{
				CreateCharDot( character );
			}
		}

		List<CCharacter> knownEnemies = CCharacterManager.GetKnownEnemies( ECharType.TERRORIST );

		foreach( CCharacter enemy in knownEnemies )
		{
			CreateCharDot( enemy );
		}

	}

	public static void CreateCharDot( CCharacter character, bool remembered_position = false )
	{
		// Matches on the character reference, so a second call keeps the first marker's colour
		// even if remembered_position differs.
		foreach( CGUIDatapadCharDot dot in s_CreatedDots )
		{
			// if this character already has a dot, don't instantiate a new one
			if( dot.m_ParentChar == character ) return;
		}

		GameObject go = Object.Instantiate( Resources.Load( "Prefabs/GUI/GUIMapCharDot" ) ) as GameObject;
		CGUIDatapadCharDot charDot = go.GetComponent<CGUIDatapadCharDot>();
		charDot.Init( character, remembered_position );

		GameObject cameraObj = GameObject.Find("_GUIPOIs/Camera/AnchorTopLeft");

		go.transform.parent = cameraObj.transform;

		s_CreatedDots.Add( charDot );
	}

	public static void ResetStaticVars()
	{
		// Only forgets the markers; it neither unregisters nor destroys them.
		s_CreatedDots.Clear();
	}

	public static void RemoveDots()
	{
		foreach( CGUIDatapadCharDot dot in s_CreatedDots )
		{
			CCameraManager.RemoveUpdateAfter(dot);
			Object.Destroy( dot.gameObject );
		}

		s_CreatedDots.Clear();
	}
	
}
