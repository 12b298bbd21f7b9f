/*
 * Empty component with only a blank constructor and no behaviour.
 */
using UnityEngine;

public class CCharTalk : MonoBehaviour
{
	public CCharTalk()
	{
	}
}
