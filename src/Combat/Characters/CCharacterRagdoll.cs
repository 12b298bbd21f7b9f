/*
 * Init replaces a character with this ragdoll, placed under the _Characters object at the
 * character's hips with its rotation, then deactivates the character and pushes the rigidbody with
 * 1000 times the impact.
 */
using UnityEngine;

public class CCharacterRagdoll : MonoBehaviour 
{
    public void Init(GameObject parent_char, Vector3 init_impact)
    {
         
        GameObject parent_object = GameObject.Find("_Characters");

        this.transform.parent.gameObject.transform.parent = parent_object.transform;

        this.transform.position = parent_char.GetComponent<CCharMovement>().GetCharHipsPostion();
		this.transform.rotation = parent_char.transform.rotation;
        
        parent_char.SetActive(false);

        rigidbody.AddForceAtPosition(1000 * init_impact,this.transform.position);
    }

}
