using UnityEngine;

public class CGUIDemoElement : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// managed in the inspector
		if( CTools.IsDemo() == false)
		{
			// Outside demo builds, this object and its children are removed.
			Destroy( gameObject );
		}
	}
	
}
