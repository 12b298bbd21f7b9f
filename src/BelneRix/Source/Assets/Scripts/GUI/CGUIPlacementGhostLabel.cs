/*
 * Gives static access to one label that registers itself in Start, remembers its initial x scale
 * and hides it, so other code can fetch, toggle and rescale it.
 */
using UnityEngine;

public class CGUIPlacementGhostLabel : MonoBehaviour
{

	private static CGUIPlacementGhostLabel s_Instance;

	private UILabel m_Label;
	private Transform m_Transform;

	private float m_InitScale;

	void Start()
	{
		s_Instance = this;

		m_InitScale = transform.localScale.x;

		m_Transform = transform;
		m_Label = gameObject.GetComponent<UILabel>();
		
		m_Label.enabled = false;
	}
	
	public static void ResetStaticVars()
	{
		s_Instance = null;
	}
	
	
	public static Transform GetPlacementGhostLblTransform()
	{
		return s_Instance.m_Transform;
	}
	
	
	public static UILabel GetPlacementGHostLbl()
	{
		return s_Instance.m_Label;
	}
	
	public static void EnablePlacementGhostLabel(bool enable)
	{
		s_Instance.m_Label.enabled = enable;
	}
	
	public static void AddjustScaleAndPos(float scale)
	{
		// Scale is taken from the start size, so calls don't compound: start 0.5, scale 2 and size
		// factor 1 give 1.0 on every axis.
		scale = s_Instance.m_InitScale * scale * CTools.GetPopButtonSizeFactor();
		
		s_Instance.gameObject.transform.localScale = new Vector3(scale, scale, scale);
	}
}
