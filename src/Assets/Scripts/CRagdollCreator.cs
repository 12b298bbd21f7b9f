/*
 * Builds a ragdoll on a character by copying physics settings from a template prefab, and later
 * switches that ragdoll on or off. CreateRagdoll stores the character in shared static state and
 * instantiates the template. It walks the template's hierarchy twice, copying each Rigidbody,
 * collider and CharacterJoint onto the character's descendant of the same name, then destroys the
 * template. The copied bodies are left kinematic and without gravity, so the ragdoll stays still
 * until ToggleRagdoll frees them and pushes them using the last hit and the character's movement.
 */
using UnityEngine;

public class CRagdollCreator : MonoBehaviour {
	/// <summary>
	/// Character being filled by CreateRagdoll. Every copy method looks names up under it, so those
	/// methods work only after CreateRagdoll has set it.
	/// </summary>
	static GameObject m_Character;
	//=========================================================================================
	public static void CreateRagdoll( GameObject character ) {
		m_Character = character;
		GameObject go = Instantiate( Resources.Load( "Prefabs/Characters/RagdollTemplate" ) ) as GameObject;
		// Rigidbodies are copied in a complete first pass because the joints copied in the second
		// pass look up their connected Rigidbody on the character, and that body must already
		// exist.
		GetChildRagdollSettings1Pass( go );
		GetChildRagdollSettings2Pass( go );
		// The template is only a source of settings, so it is removed straight away.
		DestroyImmediate( go );
	}
	//=========================================================================================
	public static void GetChildRagdollSettings1Pass( GameObject go ) {
		// Recurses depth-first, so bodies at any depth of the template are copied. The template
		// root itself is not checked.
		foreach( Transform child in go.transform ) {
			Rigidbody rb = child.gameObject.GetComponent<Rigidbody>();
			if( rb != null ) {
				AddRigidBody( rb );
			}
			GetChildRagdollSettings1Pass( child.gameObject );
		}
	}
	//=========================================================================================
	public static void GetChildRagdollSettings2Pass( GameObject go ) {
		foreach( Transform child in go.transform ) {
			// One child can carry several of these components, and each one present is copied
			// independently.
			BoxCollider bc = child.gameObject.GetComponent<BoxCollider>();
			if( bc != null ) {
				CopyBoxCollider( bc );
			}
			SphereCollider sc = child.gameObject.GetComponent<SphereCollider>();
			if( sc != null ) {
				CopySphereCollider( sc );
			}
			CapsuleCollider cc = child.gameObject.GetComponent<CapsuleCollider>();
			if( cc != null ) {
				CopyCapsCollider( cc );
			}
			CharacterJoint cj = child.gameObject.GetComponent<CharacterJoint>();
			if( cj != null ) {
				CopyCharJoint( cj );
			}
			GetChildRagdollSettings2Pass( child.gameObject );
		}
	}
	//=========================================================================================
	public static void CopyCharJoint( CharacterJoint orig_char_joint ) {
		GameObject tgo = GetTargetGameObject( orig_char_joint.gameObject.name );
		CharacterJoint tcj = tgo.GetComponent<CharacterJoint>();
		if( tcj == null ) {
			tcj = tgo.AddComponent<CharacterJoint>();
		}
		// The connected body is resolved by name on the character rather than taken from the
		// template, so the joint links two of the character's own bones.
		tcj.connectedBody = GetTargetGameObject( orig_char_joint.connectedBody.name).GetComponent<Rigidbody>();
		tcj.anchor = orig_char_joint.anchor; 
		tcj.axis = orig_char_joint.axis;
		tcj.swingAxis = orig_char_joint.swingAxis;
		tcj.lowTwistLimit = orig_char_joint.lowTwistLimit;
		tcj.highTwistLimit = orig_char_joint.highTwistLimit;
		tcj.swing1Limit = orig_char_joint.swing1Limit;
		tcj.swing2Limit = orig_char_joint.swing2Limit;
		tcj.breakForce = orig_char_joint.breakForce;
		tcj.breakTorque = orig_char_joint.breakTorque;
	}
	//=========================================================================================
	public static void AddRigidBody( Rigidbody rb ) {
		GameObject tgo = GetTargetGameObject( rb.gameObject.name );
		Rigidbody trb = tgo.GetComponent<Rigidbody>();
		if( trb == null ) {
			trb = tgo.AddComponent<Rigidbody>();
		}
		trb.mass = rb.mass;
		trb.drag = rb.drag;
		trb.angularDrag = rb.angularDrag;
		// Kinematic and without gravity so the new body follows the animation instead of falling.
		// ToggleRagdoll changes both settings.
		trb.useGravity = false;
		trb.isKinematic = true;
	}
	//=========================================================================================
	public static void CopyCapsCollider( CapsuleCollider orig_caps_collider ) {
		GameObject tgo = GetTargetGameObject( orig_caps_collider.gameObject.name );
		// An existing collider on the target is reused, so repeated creation overwrites values
		// instead of stacking components.
		CapsuleCollider tcc = tgo.GetComponent<CapsuleCollider>();
		if( tcc == null ) {
			tcc = tgo.AddComponent<CapsuleCollider>();
		}
		tcc.center = orig_caps_collider.center;
		tcc.radius = orig_caps_collider.radius;
		tcc.height = orig_caps_collider.height;
		tcc.direction = orig_caps_collider.direction;
	}
	//=========================================================================================
	public static void CopyBoxCollider( BoxCollider orig_box_collider ) {
		GameObject tgo = GetTargetGameObject( orig_box_collider.gameObject.name );
		BoxCollider tbc = tgo.GetComponent<BoxCollider>();
		if( tbc == null ) {
			tbc = tgo.AddComponent<BoxCollider>();
		}
		tbc.center = orig_box_collider.center;
		tbc.size = orig_box_collider.size;
	}
	//=========================================================================================
	public static void CopySphereCollider( SphereCollider orig_sphere_collider ) {
		GameObject tgo = GetTargetGameObject( orig_sphere_collider.gameObject.name );
		SphereCollider tsc = tgo.GetComponent<SphereCollider>();
		if( tsc == null ) {
			tsc = tgo.AddComponent<SphereCollider>();
		}
		tsc.center = orig_sphere_collider.center;
		tsc.radius = orig_sphere_collider.radius;
	}
	//=========================================================================================
	public static GameObject GetTargetGameObject( string name ) {
		// Returns null when no descendant of m_Character has this name. The caller then fails on
		// the null when it calls GetComponent.
		GameObject go = GetChildGameObject( m_Character, name );
		return go;
	}
	//=========================================================================================
	public static GameObject GetChildGameObject( GameObject go, string name ) {
		GameObject child_go = null;
		// Searches descendants only, not go itself, depth-first. The first match in child order
		// wins, so duplicate names resolve to the earliest one found.
		foreach( Transform child in go.transform ) {
			if( child.gameObject.name == name ) {
				return child.gameObject;
			}
			child_go = GetChildGameObject( child.gameObject, name );
			if( child_go != null ) {
				break;
			}
		}
		return child_go;
	}
	//=========================================================================================
	public static void ToggleRagdoll( GameObject go, bool state ) {
		// Disabling only freezes the bodies (gravity off, kinematic on). The Animation is not
		// re-enabled on this path.
		if( state ) {	//enable ragdoll
			SetChildProperties( go, state );
		}else { //disable ragdoll
			SetChildProperties( go, false, true ); //set all bodies kinematic to stop them from moving
			return;
		}
		//==============
		Animation anim = go.GetComponent<Animation>();
		// state is always true here, so this turns animation off and leaves the bones to physics.
		anim.enabled = !state;
		//==============
		Rigidbody last_hit_rb;
		Vector3 last_hit_dir = Vector3.zero;
		float last_hit_force = 0.0f;
		//===================
		Vector3 total_hit_force = Vector3.zero;
		//==========================
		go.GetComponent<CCharacter>().GetTerminalHitInfo( out last_hit_rb, out last_hit_dir, out last_hit_force );
		//==========================
		total_hit_force = last_hit_dir * last_hit_force;
		Vector3 character_velocity = go.GetComponent<NavMeshAgent>().velocity;
		// Example: a hit direction of (1,0,0) with force 10 and an agent velocity of (0,0,2) give
		// (10,0,3).
		total_hit_force += character_velocity * 1.5f;
		// Only a character standing exactly still with a recorded hit body gets the push on that
		// one body. Otherwise every Rigidbody under go, including go's own, gets the same
		// velocity.
		if( ( last_hit_rb != null ) && ( character_velocity.magnitude == 0.0f ) ) {
			last_hit_rb.isKinematic = false;
			last_hit_rb.velocity = total_hit_force;
		}else {
			Rigidbody[] rb_s = go.GetComponentsInChildren<Rigidbody>();
			foreach( Rigidbody rb in rb_s ) {
				rb.isKinematic = false;
				rb.velocity = total_hit_force;
			}
		}
		//================
		go.GetComponent<CCharacter>().InitRagdollHideCheck();
	}
	//=========================================================================================
	public static GameObject SetChildProperties( GameObject go, bool useGravity, bool isKinematic = false ) {
		// Recursively applies the flags to every descendant Rigidbody but not to go's own. The
		// return value is always null.
		foreach( Transform child in go.transform ) {
			Rigidbody rb = child.gameObject.GetComponent<Rigidbody>();
			if( rb != null ) {
				rb.useGravity = useGravity;
				rb.isKinematic = isKinematic;
			}
			SetChildProperties( child.gameObject, useGravity, isKinematic );
		}
		return null;
	}
}
