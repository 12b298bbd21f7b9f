/*
 * Places a rotation aid above the active character and keeps a yaw angle that is applied to it as
 * local Y rotation. All state is static and shared, so Awake must run before any static call uses
 * m_Transform.
 */
using UnityEngine;

public class CCharModusOperandiVis : MonoBehaviour
{
	private static GameObject m_ActiveChar;
	
	private static Transform m_Transform;
	
	private static float m_Angle;
	
	private void Awake()
	{
		m_Transform = transform;
	}
	
	public static void SetHelperState(bool enable)
	{
		// The object is found by name on each call. Enabling it also moves it 0.8 units above the
		// active character.
		GameObject mod_vis 	= GameObject.Find("_CharRotVisualAid");
		mod_vis.renderer.enabled = enable;
		
		if(enable)
		{
			m_ActiveChar = CCharacterManager.GetActiveCharGO();
			m_Transform.position = new Vector3(	m_ActiveChar.transform.position.x, 
												m_ActiveChar.transform.position.y + 0.8f, 
												m_ActiveChar.transform.position.z);
		}
	}
	
	public static void AdjustAngle(float angle)
	{
		SetAngle(GetAngle() + angle);
	}
	
	public static void SetAngle(float angle)
	{
		m_Angle = angle;
		m_Transform.localEulerAngles = new Vector3(0, m_Angle, 0);
	}
	
	public static float GetAngle()
	{
		return m_Angle;
	}
	
	public static Vector3 GetPosition()
	{
		return m_Transform.position;
	}
}
