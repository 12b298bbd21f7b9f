/*
 * Draws two short lines from the character's head that mark the edges of its field of view, for as
 * long as that character is the selected enemy. Init caches the character, its head bone and half
 * the field-of-view spot angle, then creates the two line objects. Update moves the lines each
 * frame. Once another character is selected, Update destroys both line objects and this component.
 * Init must be called before the first Update, because Update reads the cached character and head
 * transform.
 */
using UnityEngine;

public class CCharVisionVisual : MonoBehaviour 
{
	private CCharacter m_ThisChar;
	
	private Transform m_HeadBoneTransform;
	
	private float m_Angle;
	
	private LineRenderer m_LRenderer1;
	private LineRenderer m_LRenderer2;
	
	public void Init()
	{
		m_ThisChar = gameObject.GetComponent<CCharacter>();
		
		m_HeadBoneTransform = m_ThisChar.GetHeadBone().transform;
		
		// Halving puts each line that far to either side of forward, so a spot angle of 60 gives
		// lines at -30 and +30 degrees.
		m_Angle = m_ThisChar.GetSensesComponent().GetFOVSpotAngle() * 0.5f;
		
		ShowCharVision(true);
	}
	
	private void ShowCharVision(bool state)
	{
		if (state)
		{
			GameObject t_NewObj = new GameObject();
			m_LRenderer1 = t_NewObj.AddComponent<LineRenderer>();
			
			t_NewObj.renderer.material = Resources.Load("Materials/VisionLine", typeof(Material)) as Material;
			
			GameObject t_NewObj2 = new GameObject();
			m_LRenderer2 = t_NewObj2.AddComponent<LineRenderer>();
			
			t_NewObj2.renderer.material = Resources.Load("Materials/VisionLine", typeof(Material)) as Material;
			
			float t_Width = 0.02f;
			
			m_LRenderer1.SetVertexCount(2);
			m_LRenderer1.SetWidth(t_Width, t_Width);
			
			m_LRenderer2.SetVertexCount(2);
			m_LRenderer2.SetWidth(t_Width, t_Width);
		}
		else
		{
			Destroy(m_LRenderer1.gameObject);
			Destroy(m_LRenderer2.gameObject);
			
			Destroy(this);
		}
	}
	
	void Update()
	{
		if (CCharacterManager.GetSelectedEnemy() != m_ThisChar) // Kick yourself out if not the selected char
		{
			ShowCharVision(false);

			return;
		}
		
		// This converts the cone view point into two lines created by the line renderers
		if (m_LRenderer1)
		{
			// Starts the lines slightly above and in front of the head bone.
			Vector3 t_HeadPos = m_HeadBoneTransform.position + new Vector3(0, 0.1f, 0) + m_HeadBoneTransform.forward * 0.05f;
			
			// Dropping the Y component keeps the lines level when the head pitches. The vector is
			// not normalized, so the lines shorten as the pitch grows.
			Vector3 t_HeadForwardXZ = new Vector3(m_HeadBoneTransform.forward.x, 0, m_HeadBoneTransform.forward.z);
			
			// Each line runs from 0.15 to 3.0 units along the rotated direction, which leaves a
			// small gap at the head.
			m_LRenderer1.SetPosition(0, t_HeadPos + Quaternion.AngleAxis(-m_Angle, transform.up) * t_HeadForwardXZ * 0.15f);
			m_LRenderer1.SetPosition(1, t_HeadPos + Quaternion.AngleAxis(-m_Angle, transform.up) * t_HeadForwardXZ * 3.0f);

			m_LRenderer2.SetPosition(0, t_HeadPos + Quaternion.AngleAxis(m_Angle, transform.up) * t_HeadForwardXZ * 0.15f);
			m_LRenderer2.SetPosition(1, t_HeadPos + Quaternion.AngleAxis(m_Angle, transform.up) * t_HeadForwardXZ * 3.0f);
		}
	}

	
	
}
