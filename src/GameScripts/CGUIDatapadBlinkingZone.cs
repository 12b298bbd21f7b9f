/*
 * Animates the highlight zones on the datapad map. Each zone starts hidden, and ToggleZones shows
 * or hides all of them together.
 */
using UnityEngine;

//-------------------------------------------------------------
public class CGUIDatapadBlinkingZone : MonoBehaviour
{
  	private bool m_IsVisible;

	//-------------------------------------------------------------
	void Start ()
	{
		// Starts with both the script and the renderer off, so zones stay hidden and still until
		// ToggleZones(true).
		enabled = false;
		gameObject.renderer.enabled = false;
	}

	//-------------------------------------------------------------
	void Update ()
	{
      	float alpha = 0;
        // PingPong of 0.3 × real time over 0.3 swings alpha between 0.7 and 1.0 on a 2 s cycle.
        // Real time keeps it moving while timeScale is 0.
        alpha = 0.7f + Mathf.PingPong(Time.realtimeSinceStartup * 0.3f, 0.3f);
	
	    // Animate
	  	gameObject.renderer.material.SetColor("_Color", new Color(0.4f, 0.8f, 0.2f, alpha));
 	}

	//-----------------------------------------------------------------
	public static void ToggleZones(bool enable)
	{
		// Sets the script and renderer state of every active zone found, so a shown zone blinks
		// and a hidden zone stops updating.
		CGUIDatapadBlinkingZone[] all_zones = (CGUIDatapadBlinkingZone[])FindObjectsOfType(typeof(CGUIDatapadBlinkingZone)) ;
		foreach(CGUIDatapadBlinkingZone zone in all_zones)
		{
			zone.enabled = enable;
			zone.gameObject.renderer.enabled = enable;
		}
	}
}
