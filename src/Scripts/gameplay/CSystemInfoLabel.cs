/*
 * Shows a short translated message on one UILabel that fades in, holds and fades out; Awake must
 * run before ShowInfo, which reaches the label through the static instance.
 */
using UnityEngine;
using System.Collections;
public class CSystemInfoLabel: MonoBehaviour
{
    private static CSystemInfoLabel s_Instance;
    private UILabel m_Label;
    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    void Awake()
    {
        s_Instance = this;
        m_Label = this.gameObject.GetComponent<UILabel> ();
        m_Label.text = string.Empty;
        m_Label.enabled = false;
    }

    public static void ShowInfo( string textId )
    {
        s_Instance.m_Label.text = CText.GetText ( textId );
        // Stopping the running loop restarts the fade, so an earlier message's loop cannot hide
        // this one.
        s_Instance.StopAllCoroutines ();
        s_Instance.StartCoroutine ( s_Instance.ShowInfoLoop () );
    }

    IEnumerator ShowInfoLoop()
    {
        m_Label.enabled = true;
        m_Label.color = Color.clear;
        TweenColor.Begin ( this.gameObject, 1.0f, new Color(1,1,1,0.4f) );
        yield return new WaitForSeconds ( 2.0f );
        TweenColor.Begin ( this.gameObject, 3.0f, Color.clear );
        yield return new WaitForSeconds ( 3.0f );
        m_Label.enabled = false;
    }
}
