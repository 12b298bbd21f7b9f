/*
 * Scene marker for a character start position that stores the weapon group, enemy type and AI
 * behaviour for a character created here. It also reports its yaw and draws editor gizmos when
 * selected.
 */
using UnityEngine;

public class CCharWalkSpot : MonoBehaviour {
	/// <summary>
	/// Hidden in the Inspector, and never written by this class.
	/// </summary>
	[HideInInspector]
	public bool m_HasBeenUsedAsStartPosition;
	
	public bool m_DontUseAsTerroristRandStartSpot;
	
	public EWeaponGroup m_UseWithWeapon = EWeaponGroup.TERRORIST_REGULAR;
	
	public enum ECreatedEnemyType {ARAB_MERCENARY, AFRICAN_MILITIA}
	
	public ECreatedEnemyType m_CreatedEnemyType = ECreatedEnemyType.AFRICAN_MILITIA;
	
	public EAIBehaviourType m_CreatedEnemyIQ;
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(0, 1, 0, 0.5f);
		Gizmos.DrawSphere(transform.position, 0.25f);
		
		Gizmos.DrawLine(transform.position, transform.position + new Vector3(0, 1.2f, 0));
		
		Gizmos.color = new Color(1, 1, 0, 0.8f);
		Gizmos.DrawSphere(transform.position + Vector3.up * 1.2f, 0.15f);
		
		// Project the view direction the character would have, as a way to check that the crosshairs direction is going to be correct
		Gizmos.color = Color.magenta;
		// The ray starts at the same 1.2 height as the yellow sphere.
		Gizmos.DrawRay(transform.position + Vector3.up * 1.2f, transform.forward * 0.5f);
	}
	
	public float GetSpotRotation()
	{
		// Yaw only, in degrees within 0 to 360 as Unity reports euler angles.
		return transform.eulerAngles.y;
	}

	public ECreatedEnemyType GetCreatedEnemyType()
	{
		return m_CreatedEnemyType;
	}
	
	public EAIBehaviourType GetCreatedEnemyIQ()
	{
		return m_CreatedEnemyIQ; 
	}

}
