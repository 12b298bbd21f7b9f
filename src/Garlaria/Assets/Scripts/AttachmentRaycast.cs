/*
 * Each frame, casts a ray from the nozzle of the weapon held by "_Characters/Terrorist1" toward
 * this object. It logs a miss when none of the hits within 50 units is this object.
 */
using UnityEngine;

public class AttachmentRaycast : MonoBehaviour
{

	void Update () 
	{
		Vector3 target = gameObject.transform.position;
		Vector3 raySource = GameObject.Find("_Characters/Terrorist1").gameObject.GetComponent<CCharWeaponManager>().GetWeaponNozzlePos();
		
		bool found = false;
		// Target minus source points from the nozzle toward this object.
		Vector3 raySrc = target - raySource;
		
		Debug.Log("AAAA 65456");

		Debug.DrawRay(raySource, raySrc * 10.0f);
		RaycastHit[] hits = Physics.RaycastAll(raySource, raySrc, 50);
		
		for (int i=0; i<hits.Length; ++i)
		{
			if (hits[i].collider.gameObject == gameObject)
			{
				found = true;	
			}
		}
	
		if (found)
		{
		}
		else
		{
			Debug.Log("miss " + Time.frameCount + " from " + raySource + " to " + target) ;
		}
	}
}
