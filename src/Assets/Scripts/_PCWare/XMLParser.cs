/*
 * Component whose only method, Awake, is empty, so it has no behavior.
 */
using UnityEngine;

public class XMLParser: MonoBehaviour
{
	void Awake()
	{
	}
}
