/*
 * Drives a black HUD fade panel that is found by hierarchy path on first use and cached in
 * statics. Fades tween the panel's colour with TweenColor, and BlackIsOnTop moves the black tile
 * in z. Each public method looks the panel up lazily.
 */
using UnityEngine; 
 
/// <summary> 
/// Fades the screen to and from black using the HUD fade panel.
/// </summary> 
public class CCameraFade
{
	private static GameObject s_FadePanel = null;
	private static GameObject s_FadePanelBcg = null;
	private static UISprite s_FadePanelBcgSprite = null;

	private static void StoreFadePanel()
	{
		// Besides caching, this activates the panel, enables its UIPanel and makes the tile opaque
		// black.
		s_FadePanel = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel Fade");
		s_FadePanel.SetActive(true);
		s_FadePanelBcg = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel Fade/BlackTile");
		s_FadePanelBcgSprite = s_FadePanelBcg.GetComponent<UISprite>();
		s_FadePanelBcgSprite.color = Color.black;
		s_FadePanel.GetComponent<UIPanel>().enabled = true;
	}

	public static float GetCurrentFade()
	{
		if (s_FadePanel == null)
		{
			StoreFadePanel();
		}
		// Returns the black tile's alpha.
		return s_FadePanelBcgSprite.alpha;
	}

	public static void FadeToBlack(float time)
	{
		FadeToBlack(time, false, 1.0f, false);
	}

	public static void FadeToBlack(float time, bool on_top, float alpha = 1.0f, bool keepColor = false)
	{
		if (s_FadePanel == null)
		{
			StoreFadePanel();
		}
		s_FadePanelBcgSprite.enabled = true;
		BlackIsOnTop(on_top);
		if (s_FadePanel == null)
		{
			StoreFadePanel();
		}
		s_FadePanel.SetActive(true);
		// A time of -1 makes the tile black at once without a tween. Otherwise the tile starts
		// transparent unless keepColor is set, and the panel tweens to white with the given alpha.
		if (time == -1)
		{
			s_FadePanelBcgSprite.color = Color.black;
		}
		else
		{
			if (keepColor == false)
			{
				s_FadePanelBcgSprite.color = new Color(0, 0, 0, 0);
			}
			TweenColor.Begin(s_FadePanel, time, new Color(1, 1, 1, alpha));
		}
	}

	public static void ShowBlack(bool on_top)
	{
		if (s_FadePanel == null)
		{
			StoreFadePanel();
		}
		s_FadePanel.SetActive(true);
		BlackIsOnTop(on_top);
		s_FadePanelBcgSprite.enabled = true;
		s_FadePanelBcgSprite.color = new Color(0, 0, 0, 1);
	}

	public static void BlackIsOnTop(bool on_top)
	{
		float z = 0; 
		if(on_top)
		{
			// On top places the tile at local z -30; otherwise it sits at 0.
			z = -30;
		}
		else
		{
			z = 0;
		}
		if (s_FadePanel == null)
		{
			StoreFadePanel();
		}
		s_FadePanelBcg.transform.localPosition = new Vector3(0, 0, z);
	}

	public static void FadeFromBlack(float time)
	{
		FadeFromBlack(time, false, 0);
	}

	public static void FadeFromBlack(float time, bool on_top, float alpha = 0)
	{
		if (s_FadePanel == null)
		{
			StoreFadePanel();
		}
		s_FadePanelBcgSprite.enabled = true;
		BlackIsOnTop(on_top);
		s_FadePanel.SetActive(true);
		// By default tweens the panel toward alpha 0, which clears the screen.
		TweenColor.Begin(s_FadePanel, time, new Color(0, 0, 0, alpha));
	}
}
