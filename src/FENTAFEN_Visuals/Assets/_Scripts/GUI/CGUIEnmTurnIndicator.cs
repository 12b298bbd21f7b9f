/*
 * Shows a single label that blinks the enemy-turn progress text while the enemy moves.
 * ShowIndicator and HideIndicator are called statically through the instance saved in Awake.
 */
using UnityEngine;
using System.Collections;

public class CGUIEnmTurnIndicator : MonoBehaviour
{
    static CGUIEnmTurnIndicator s_Instance = null;

    UILabel m_TextLabel = null;

    void Awake()
    {
        s_Instance = this;
        m_TextLabel = gameObject.GetComponent<UILabel>();
        // Hidden from the start until ShowIndicator is called.
        gameObject.SetActive(false);
    }

    public static void ResetStaticVars()
    {
        s_Instance = null;
    }

    public static void ShowIndicator()
    {
        // Stops any running blink loop first so a repeated call does not start a second loop that
        // fights over the colour.
        s_Instance.StopAllCoroutines();
        s_Instance.gameObject.SetActive(true);
        s_Instance.StartCoroutine(s_Instance.TextBlinkCor());
    }

    public static void HideIndicator()
    {
        s_Instance.StopAllCoroutines();
        s_Instance.gameObject.SetActive(false);
    }

    IEnumerator TextBlinkCor()
    {
        m_TextLabel.text = CText.GetText("ENEMY_TURN_PROGRESS_TEXT");
        m_TextLabel.color = Color.clear;

        // Loops until stopped, fading the text in over 1 s and out over 1 s.
        while (true)
        {
            TweenColor.Begin(gameObject, 1f, Color.white);
            yield return new WaitForSeconds(1f);
            TweenColor.Begin(gameObject, 1f, Color.clear);
            yield return new WaitForSeconds(1f);
        }
    }
}
