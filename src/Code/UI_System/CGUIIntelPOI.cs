/*
 * Places a map point-of-interest marker (an icon plus a text label) on screen by projecting its
 * world position through the map camera. The camera manager triggers this on each update after its
 * own. Set stores the position and localized text and adds the instance to a shared static list.
 * RefreshAllLabels walks that list to localize every label again, and OnDestroy and
 * ResetStaticVars take entries back out. Init pops the icon in from zero scale, while Disable
 * shrinks it and blanks the label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CGUIIntelPOI : MonoBehaviour, IOnDemandUpdate
{
    private const float c_LabelWorldHeight = 0.0f;

    public Vector3 test;

    public Vector3 m_WorldPosition; // world position of this POI
    public UISlicedSprite m_Icon;
    public UILabel m_Label;
    private string m_LabelTextId;

    Transform m_Transform;
    public Camera othercam;
    private string m_LabelText = "[FF0000]SOME PLACE[-]\nThe worldwide launch of Tekken Tag Tournament 2 is about a month away"; // initial text that may or may not be overridden
    /// <summary>
    /// Shared by all instances; holds only markers that have had Set called, each at most once.
    /// </summary>
    private static List<CGUIIntelPOI> s_CreatedIntelPOIs = new List<CGUIIntelPOI>();

    void Awake()
    {
        m_Transform = transform;
    }

    void Start()
    {
        // Registering here makes UpdateOnDemand run after the camera manager's update, so the
        // marker follows the camera's latest position.
        CCameraManager.AddUpdateAfter( this );
	}

    public static void ResetStaticVars()
    {
        s_CreatedIntelPOIs.Clear();
    }

    public void Set( string textId, Vector3 world_pos )
    {
        m_WorldPosition = world_pos;
        m_LabelText = CText.GetText( textId );
        m_LabelTextId = textId;
        if ( !s_CreatedIntelPOIs.Contains( this ) )
        {
            s_CreatedIntelPOIs.Add( this );
        }
    }

    void OnDestroy()
    {
        if ( s_CreatedIntelPOIs.Contains( this ) )
        {
            s_CreatedIntelPOIs.Remove( this );
        }
    }

    public void RefreshLabel( string text )
    {
        m_LabelText = CText.GetText( text );

        if ( m_Label )
            m_Label.text = m_LabelText;
    }
    public static void RefreshAllLabels()
    {
        foreach ( var poi in s_CreatedIntelPOIs )
        {
            // A marker given text only by its initial value has no id to look up again, so it is
            // skipped.
            if ( !string.IsNullOrEmpty( poi.m_LabelTextId ) )
                poi.RefreshLabel( poi.m_LabelTextId );
        }
    }

    public void Init()
    {
        transform.localScale = new Vector3(1.35f, 1.35f, 1.35f) * CTools.GetPopButtonSizeFactor();

        enabled = true;
        m_Label.text = string.Empty;
        m_Icon.enabled = true;
        m_Label.enabled = true;

        // The icon starts at zero scale and tweens to 25x35 over 0.25 seconds, which gives the
        // pop-in.
        m_Icon.gameObject.transform.localScale = new Vector3( 0.0f, 0.0f, 0.0f );
        TweenScale.Begin( m_Icon.gameObject, 0.25f, new Vector3( 25.0f, 35.0f, 1.0f ) );
    }

    public void Disable()
    {
        m_Label.text = string.Empty;
        m_Label.enabled = false;
        TweenScale.Begin( m_Icon.gameObject, 0.25f, new Vector3( 0.0f, 0.0f, 0.0f ) );
    }

    IEnumerator DelayedHide()
    {
        yield return new WaitForSeconds( 0.35f );

        m_Icon.enabled = false;
        enabled = false;
    }

    public void UpdateOnDemand()
    {
        if ( CCameraManager.GetMapCamera() == null )
            return;

        Camera currCam = CCameraManager.GetMapCamera();

        Vector3 newScreenPos = Vector3.zero;
        newScreenPos = currCam.WorldToScreenPoint( m_WorldPosition );
        // Shifting y down by the screen height measures the position from the top edge. For
        // example, screen y 600 on a 768-high screen becomes -168.
        newScreenPos.y -= CTools.GetScreenHeight( currCam );

        m_Transform.localPosition = newScreenPos;
        // The label is rewritten on every update, which replaces the empty text set in Init.
        m_Label.text = m_LabelText;
    }
}
