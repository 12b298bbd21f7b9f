/*
 * Fades a text banner with a dark background in, holds it, then fades it out, through a single
 * shared instance set in Awake. Calling ShowInappText again stops the running sequence and
 * restarts it with the new text.
 */
using UnityEngine;
using System.Collections;

public class CGUIInAppText : MonoBehaviour
{
    static CGUIInAppText s_Instance;

    UILabel     m_Label;
    UISprite    m_Bcg;
    string      m_Text;
    
    public static void ResetStaticVars() 
    {
        s_Instance = null;
    }
    
    void Awake()
    {
        s_Instance = this;
        
        m_Bcg   = transform.Find("Background").GetComponent<UISprite>();
        m_Label = transform.Find("InappText").GetComponent<UILabel>();

        m_Bcg.enabled    = false;
        m_Label.enabled  = false;
    }
    
    public static void ShowInappText(string text)
    {
        // Needs Awake to have run first, since s_Instance is used without a check.
        s_Instance.gameObject.SetActive(true);
        
        s_Instance.m_Text = text;
        s_Instance.StopAllCoroutines();
        s_Instance.StartCoroutine(s_Instance.ShowInappTextCor());
    }
    
    IEnumerator ShowInappTextCor()
    {
        m_Bcg.enabled    = true;
        m_Label.enabled  = true;
        
        m_Label.text = m_Text;

        m_Bcg.color = new Color(0,0,0,0);
        TweenColor.Begin(m_Bcg.gameObject, 0.25f, new Color(0,0,0,0.85f));

        m_Label.color = Color.clear;
        TweenColor.Begin(m_Label.gameObject, 1f, Color.white);
        
        // The text holds for 5 seconds after the fade-ins start. The 2-second wait that follows
        // outlasts both fade-outs before the widgets are disabled.
        yield return new WaitForSeconds(5.0f);
        
        TweenColor.Begin(m_Bcg.gameObject, 1f, new Color(0,0,0,0));
        TweenColor.Begin(m_Label.gameObject, 0.5f, Color.clear);
        
        yield return new WaitForSeconds(2.0f);

        m_Bcg.enabled    = false;
        m_Label.enabled  = false;
    }
}
