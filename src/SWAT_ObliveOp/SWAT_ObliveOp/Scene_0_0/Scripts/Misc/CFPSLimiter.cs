/*
 * After three seconds, sets the frame-rate target to 120 when CTools reports a computer.
 */
using UnityEngine;
using System.Collections;

public class CFPSLimiter : MonoBehaviour {

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(3.0f);
		if(CTools.PlayedOnComputer())
		{
			Application.targetFrameRate = 120;
		}
    }
}
