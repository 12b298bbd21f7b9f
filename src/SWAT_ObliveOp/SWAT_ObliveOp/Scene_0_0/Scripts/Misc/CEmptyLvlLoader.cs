/*
 * Logs twice around a two-second wait, then loads the level named "EmptyLevel"; StopAllCoroutines
 * leaves only this one running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CEmptyLvlLoader : MonoBehaviour 
{
	// Use this for initialization
	void Start()
	{
		StopAllCoroutines();
		StartCoroutine(Init());
	}

	private IEnumerator Init()
	{
		Debug.Log(" TEST CHECK ");
		yield return new WaitForSeconds(2.0f);
		Debug.Log(" TEST CHECK IN");

		Application.LoadLevel("EmptyLevel");
	}
}
