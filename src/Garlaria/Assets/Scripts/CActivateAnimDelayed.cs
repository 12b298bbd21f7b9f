/*
 * Uses Start as a coroutine to play the animation named m_AnimName once, m_DelayTime seconds after
 * start.
 */
using UnityEngine;
using System.Collections;

public class CActivateAnimDelayed : MonoBehaviour
{
	public float m_DelayTime;
	public string m_AnimName;
	// Use this for initialization
	IEnumerator Start ()
	{
		yield return new WaitForSeconds(m_DelayTime);
		animation.Play(m_AnimName);
	}
}
