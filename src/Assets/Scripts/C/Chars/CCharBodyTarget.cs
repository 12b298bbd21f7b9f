using UnityEngine;

public class CCharBodyTarget : MonoBehaviour
{
    public GameObject			m_ParentCharacter					= null;
	public ECharBodyTargetTypes m_TargetType						= ECharBodyTargetTypes.CHEST;		// the enum entry we use to identify this scene object (needs updating if we add to ECharBodyTargetTypes)

	private CCharacter			m_Character							= null;

	/// <summary>
	/// Walks up from the parent, not this object, and registers with the first CCharacter found. If
	/// no ancestor has one, m_Character stays null and GetCharacter returns null.
	/// </summary>
	void Start()
	{
		GameObject parent_go = gameObject;
	    while (parent_go.transform.parent != null)
		{
			parent_go = parent_go.transform.parent.gameObject;

			if (parent_go != null)
			{
				m_Character = parent_go.GetComponent<CCharacter>();
				if (m_Character != null)
				{
					m_ParentCharacter = m_Character.gameObject;
					m_Character.AddBodyTarget(this);

					return;
				}
			}
		}
	}

	public CCharacter GetCharacter()
	{
		return m_Character;
	}

};
