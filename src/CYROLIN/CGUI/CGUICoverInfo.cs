/*
 * Shows a single cover-quality marker over a world position, coloured by how good the cover is.
 * Awake stores the instance and hides the panel, so it must run before any static call.
 * ShowCoverInfo sets the colours and the target position; on the first call after a hide it also
 * registers with CCameraManager for updates. UpdateOnDemand then places and scales the marker on
 * screen each time it is called. HideCoverInfo unregisters it.
 */
using UnityEngine;

public class CGUICoverInfo : MonoBehaviour, IOnDemandUpdate
{

	public UILabel m_CoverInfoText;
	public UISprite m_Bcg;
	public Camera m_Camera;
	
	private CCharacter m_LastCharacter;
	private Vector3 m_Pos;
	private Transform m_Transform;
	private GameObject m_Panel;
	
	/// <summary>
	/// Set in Awake and cleared by ResetStaticVars; the static methods use it without a null check.
	/// </summary>
	private static CGUICoverInfo s_Instance = null;

	private Color m_colorShieldBad = new Color(1f,0.5f,0.5f,0.85f);
	private Color m_colorShieldOK = new Color(1f,1f,0.5f,0.85f);
	private Color m_colorShieldGood = new Color(0.5f,1f,0.5f,0.85f);

	private Color m_colorTextActive = new Color(1f,1f,1f,0.8f);
	private Color m_colorTextNonactive = new Color(1f,1f,1f,0.3f);

	/// <summary>
	/// Makes registration happen once per show/hide pair; repeated Show calls only update position
	/// and colours.
	/// </summary>
	private bool m_CoverInforActive = false;
	
	private void Awake ()
	{
		m_Panel = gameObject;
		m_Panel.SetActive (false);

		s_Instance = this;
		m_Transform = transform;
	}
	
	// this should be called when new game is started
	public static void ResetStaticVars ()
	{
		s_Instance = null;
	}

	public static void ShowCoverInfo( float cover_quality, int threat_count, Vector3 pos)
	{	
		if (!s_Instance.m_CoverInforActive) {
			s_Instance.m_CoverInforActive = true;
			CCameraManager.AddUpdateAfter (s_Instance);
			
			//Refresh camera so ugui does not flicker
			s_Instance.m_Camera.enabled = false;
			s_Instance.m_Camera.enabled = true;

			s_Instance.m_Panel.SetActive (true);
		}
		
		s_Instance.m_Pos = pos;

		s_Instance.m_CoverInfoText.color = s_Instance.m_colorTextActive;
		
		// Exact float comparisons: 1.0 is good with dimmed text, 0.5 is OK, and any other value
		// (for example 0.75) is bad.
		if( cover_quality == 1.0f )
		{
			s_Instance.m_Bcg.color =s_Instance.m_colorShieldGood;
			s_Instance.m_CoverInfoText.color = s_Instance.m_colorTextNonactive;
		}
		else if (cover_quality == 0.5f) 
		{
			s_Instance.m_Bcg.color =s_Instance.m_colorShieldOK;
		}
		else
		{	
			s_Instance.m_Bcg.color =s_Instance.m_colorShieldBad;
		}

		s_Instance.m_CoverInfoText.enabled = false;
	}
	
	public static void HideCoverInfo ()
	{
		if (!s_Instance.m_CoverInforActive)
			return;
		
		s_Instance.m_CoverInforActive = false;
		s_Instance.m_Panel.SetActive (false);
		CCameraManager.RemoveUpdateAfter (s_Instance);
	}
	
	public void UpdateOnDemand ()
	{
		Camera worldCam = CCameraManager.GetStrategyCamera ().GetCameraComponent ();
		
		Vector3 screenPos = Vector3.zero;
		
		Vector3 worldPos = m_Pos;
		screenPos = worldCam.WorldToScreenPoint (worldPos);
		
		// Screen y counts up from the bottom, so this maps y into the range -height to 0; with
		// height 1080, y 1000 becomes -80.
		screenPos.y = -CTools.GetScreenHeight (worldCam) + screenPos.y;

		// Scaling ingredients: distance scaling, PopButtonSize, cover scaling
		float scale = CGUIHUD.GetFloatingHUDScaleFactor (m_Pos) * CTools.GetPopButtonSizeFactor() * 0.7f;
		m_Transform.localScale = new Vector3(scale, scale, scale);

		// Keeps the depth value that WorldToScreenPoint returned as z.
		m_Transform.localPosition = new Vector3(screenPos.x, screenPos.y, screenPos.z);

	}

}
