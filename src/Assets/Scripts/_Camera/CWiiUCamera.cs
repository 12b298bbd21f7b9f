using UnityEngine;

/// <summary>
/// Awake does nothing; the only state is the public TV flag, which defaults to true.
/// </summary>
public class CWiiUCamera: MonoBehaviour
{
	public bool TV = true;
	// Use this for initialization
	void Awake ()
	{
	}
}
