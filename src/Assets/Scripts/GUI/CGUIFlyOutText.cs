/*
 * Spawns short-lived floating text over characters or world points, placed in screen space and
 * fading in and out. The static CreateFlyOutText overloads drop an identical text on the same
 * target within a second and space texts on one character two seconds apart. They pick a colour by
 * type, instantiate the prefab under the float-names anchor and call Init. InitDelayed waits out
 * the spacing, fixes the anchor point and starts Fade. The camera manager calls UpdateOnDemand
 * each frame to reposition the text until Fade unregisters and destroys it.
 */
using System.Collections;
using UnityEngine;

public class CGUIFlyOutText : MonoBehaviour, IOnDemandUpdate
{
	/// <summary>
	/// Minimum gap in seconds between the starts of two fly-outs on the same character.
	/// </summary>
	private const float c_MinTimeBetweenFlyouts = 2f;
	
	/// <summary>
	/// Last accepted text, time and target, shared by all instances for the duplicate check;
	/// ResetVars clears them.
	/// </summary>
	static string s_LastTextString;
	static float s_LastTextTime;
	static GameObject s_LastGameObject;
	
	/// <summary>
	/// Multiplier on the one-second hold in Fade.
	/// </summary>
	float m_TimeAdjust = 1;

	Transform m_Transform;
	Transform m_ParentTransform;
	float m_HeightOffset = 0.0f;
	Vector3 m_StaticPos;
    bool m_FadeStarted = false;
    float m_BaseScale = 0;
    
    string m_Text;
    UILabel m_Label;
    Color m_TargetColor;
    
    /// <summary>
    /// True while InitDelayed waits out its delay; UpdateOnDemand skips positioning until a
    /// position has been fixed.
    /// </summary>
    private bool m_InQeue;
    
    public enum EFlyOutTextType
    {
        DAMAGE_DEALT = 0,
        DAMAGE_DEALT_CRIT,
        INFO_TEXT,
        LOOT_TEXT,
        WARNING,
    }

    void Start()
    {
        m_Transform = transform;

        CCameraManager.AddUpdateAfter( this );

    }

    public void Init( GameObject go, string text, Color color, Vector3 pos, float delayTime, float timeAdjust = 1.0f )
    {
        StartCoroutine( InitDelayed( go, text, color, pos, delayTime, timeAdjust ) );
    }

    public static void ResetVars()
    {
        s_LastTextString = string.Empty;
        s_LastTextTime = 0;
        s_LastGameObject = null;
    }
    
    public IEnumerator InitDelayed( GameObject go, string text, Color color, Vector3 pos, float delayTime, float timeAdjust = 1.0f )
    {
        m_TimeAdjust = timeAdjust;

        // The flag is set before the first yield, so it is already true when Init returns.
        if ( delayTime > 0 )
        {
            m_InQeue = true;
	        yield return new WaitForSeconds( delayTime );
        }

        m_InQeue = false;

        if ( go != null )
        {
	        m_ParentTransform = go.transform;
	        
            // Characters get a fixed point 0.5 above the head bone that doesn't follow later
            // movement; other objects are followed each frame through their transform.
            if( go && go.GetComponent<CCharacter>() )
            {
                m_ParentTransform = null;
                m_StaticPos = go.GetComponent<CCharacter>().GetHeadBonePosition() + new Vector3( 0.0f, 0.5f, 0.0f );
            }
            else
                m_StaticPos = m_ParentTransform.position;
        }
        else
        {
            m_ParentTransform = null;
            m_StaticPos = pos;
        }

        m_TargetColor = color;

        // Requires a child named "Label" carrying a UILabel.
        m_Label = transform.Find( "Label" ).gameObject.GetComponent<UILabel>();
        m_Label.text = text;

        StartCoroutine( Fade() );
    }
    
    public void UpdateOnDemand()
    {
        if ( m_InQeue )
            return;

        Vector3 screenPos;

        Camera cam = CCameraManager.GetStrategyCamera().GetCameraComponent();
        Vector3 position = Vector3.zero;

        // The scale is derived from the fixed point even when a parent transform is being
        // followed.
        m_BaseScale = CGUIHUD.GetFloatingHUDScaleFactor( m_StaticPos ) * CTools.GetPopButtonSizeFactor();
        transform.localScale = new Vector3( m_BaseScale, m_BaseScale, m_BaseScale );

        if( m_ParentTransform != null )
        {
            position = m_ParentTransform.position;
            // Followed objects get the text 1.8 units above their pivot.
            position.y += 1.8f;
        }
        else
            position = m_StaticPos;

        screenPos = cam.WorldToScreenPoint( position );
        // The text rises six units per second.
        m_HeightOffset += Time.deltaTime * 6.0f;
        // Subtracts the height from CTools.GetScreenHeight, so a y of 300 with a height of 1080
        // becomes -780.
        screenPos.y = -CTools.GetScreenHeight( cam ) + screenPos.y;
        m_Transform.localPosition = new Vector3( screenPos.x, screenPos.y + m_HeightOffset,
                                                 screenPos.z );

    }

    IEnumerator Fade()
    {
        // Starts transparent, tweens to the type colour over 0.5 s, holds until one second times
        // m_TimeAdjust has passed, then fades out over 1 s. With timeAdjust 5 the text lasts six
        // seconds after its delay.
        m_Label.color = new Color( 1,1,1,0 );

        TweenColor.Begin( gameObject, 0.5f, m_TargetColor );

        yield return new WaitForSeconds( 1.0f * m_TimeAdjust );

        TweenColor.Begin( gameObject, 1.0f, new Color( 1,1,1,0 ) );

        yield return new WaitForSeconds( 1.0f );
        
        // Unregistering before Destroy keeps the camera manager from calling UpdateOnDemand on a
        // destroyed component.
        CCameraManager.RemoveUpdateAfter( this );
        
        Destroy( gameObject );
    }

    public static void CreateFlyOutText( CCharacter character, string text, EFlyOutTextType type, float timeAdjust = 1.0f )
    {
	    CreateFlyOutText(character.gameObject, text, type, Vector3.zero, timeAdjust);
    }
    
    public static void CreateFlyOutText( Vector3 pos, string text, EFlyOutTextType type, float timeAdjust = 1.0f )
    {
	    CreateFlyOutText(null, text, type, pos, timeAdjust);
    }
    
    public static void CreateFlyOutText( GameObject go, string text, EFlyOutTextType type, Vector3 pos, float timeAdjust = 1.0f )
    {
	    if (CCutscenesManager.IsCutsceneModeActive())
		    return;
	    
	    // don't create a flyout text if the previous one is being displayed
	    if( s_LastGameObject == go && s_LastTextString == text &&
		    Time.time - s_LastTextTime < 1)
		    return;
	    
	    // The state is updated only for accepted texts, so the one-second window counts from the
	    // last copy actually shown.
	    s_LastTextString = text;
	    s_LastTextTime = Time.time;
	    s_LastGameObject = go;
	    
        float startDelay = 0;
        Color clr = Color.white;

        // try to align delayed flyout texts
        if( go )
        {
            CCharacter character = go.GetComponent<CCharacter>();
            if( character )
            {
	            float lastTimeCreated = character.GetCharDataComponent().GetLastFlyoutTextTime();
                // Example: previous fly-out scheduled at 10.0, now 11.0, so the delay is 1.0 and
                // 12.0 is stored. A second call at 11.0 then gets 2 - (11 - 12) = 3, so queued
                // texts stay two seconds apart.
                startDelay = c_MinTimeBetweenFlyouts - (Time.time - lastTimeCreated);
                if( startDelay < 0 )
                    startDelay = 0;

                character.GetCharDataComponent().SetLastFlyoutTextTime( Time.time + startDelay );
            }
        }

        switch( type )
        {
            case EFlyOutTextType.DAMAGE_DEALT:          clr = Color.red; break;
            case EFlyOutTextType.DAMAGE_DEALT_CRIT:     clr = new Color( 0.5f, 0,0,1 ); break;
            case EFlyOutTextType.INFO_TEXT:             clr = new Color( 0.7f, 0.7f, 1,1 ); break;
            case EFlyOutTextType.WARNING:               clr = new Color( 1, 0.8f, 0,1 ); break;
            case EFlyOutTextType.LOOT_TEXT:             
            	clr = new Color( 0.7f, 0.7f, 0,1 );
            	// Loot text overrides whatever timeAdjust the caller passed.
            	timeAdjust = 5f;
            break;
        }

        // The anchor is found by path and the prefab loaded from Resources on every call; both
        // must exist.
        Transform anchor = GameObject.Find( "_GUIFloatNames/GUIFNamesCamera/Anchor" ).transform;
        GameObject fnGO = ( Instantiate( Resources.Load( "Prefabs/GUI/GUIFlyOutText" ) ) as GameObject );
        fnGO.transform.parent = anchor;
        fnGO.transform.localPosition = Vector3.zero;
        fnGO.GetComponent<CGUIFlyOutText>().Init( go, text, clr, pos, startDelay, timeAdjust );
    }
    
}
