/*
 * Links a named body-part collider to the character that owns it and turns a bullet hit on that
 * part into a random damage roll. The roll, the attacker and the direction go to the character,
 * along with the rigidbody on the hit bone's parent.
 */
using UnityEngine;

public class CBodyPartCollider : MonoBehaviour {

	public string m_BodyPartName = "noname";			///< Part of a body that this bone reps

	CCharacter m_ParentChar;

	/// <summary>
	/// Walks up the transform chain until an ancestor holding a CCharacter is found, checking the
	/// direct parent first and never this object. That character receives every hit on this part.
	/// </summary>
	void Start() {
		GameObject parentObj = gameObject;
		// Find the character that owns this stuff
		while( true ) {		
			CCharacter charIter = parentObj.transform.parent.gameObject.GetComponent<CCharacter>();
			if( charIter != null ) {
				m_ParentChar = charIter;
				break;
			}
			else {
				parentObj = parentObj.transform.parent.gameObject;
			}
		}
	}

	public CCharacter GetParentChar() {
		return m_ParentChar;
	}

	public int GetHitDamage() {
		int minD = 20;
		int maxD = 35;

		switch( m_BodyPartName ) {
		case "leftThigh":
		case "rightThigh":
		case "leftCalf":
		case "rightCalf":
			minD = 15;
			maxD = 25;
			break;

		case "chest":
			minD = 35;
			maxD = 55;
			break;

		case "leftArm":
		case "leftForeArm":
		case "rightArm":
		case "rightForeArm":
			minD = 20;
			maxD = 35;
			break;

		case "head":
			minD = 40;
			maxD = 60;
			break;

		default:
			break;
		}

		// Random.Range with int arguments excludes the maximum, so a head hit yields 40 to 59. Any
		// unlisted name, including the default "noname", yields 20 to 34.
		return Random.Range( minD, maxD );
	}

	public void EvaluateBulletHit( RaycastHit rch, GameObject attacker, Vector3 direction ) {
		int dmgToInflict = GetHitDamage();

		if( Debug.isDebugBuild ) {
			CDebugMessaging.AddCombatLogEntry( " ... HITS " + m_ParentChar.gameObject.name + " in " + m_BodyPartName + " for " + dmgToInflict + "/" + m_ParentChar.GetCharDataComponent().GetHP(), attacker );
		}

		// The terminal hit info, holding the parent bone's rigidbody and the unit-length
		// direction, is recorded before Hit is applied.
		m_ParentChar.SetTerminalHitInfo( transform.parent.gameObject.GetComponent<Rigidbody>(), direction.normalized, 1.0f );

		m_ParentChar.Hit( dmgToInflict, attacker, direction, false, EHitDamageType.NOT_DEF );
	}

}
