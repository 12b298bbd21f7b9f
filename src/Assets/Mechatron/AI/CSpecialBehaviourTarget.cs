using UnityEngine;

public class CSpecialBehaviourTarget : MonoBehaviour 
{
	// public script properties, adjustable in editor
	public float m_Radius;


	// private script properties
	private Color m_Color = new Color(1.0f, 1.0f, 0.0f, 0.5f);

	
	/// <summary>
	/// Shows the radius as a translucent yellow sphere, only while the object is selected.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Gizmos.color = m_Color;
		Gizmos.DrawSphere(transform.position, m_Radius);
	}

}
