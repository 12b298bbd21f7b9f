/*
 * Keeps a static list of objects carrying this component, added in Start and removed in OnDestroy.
 * RefreshQualityDepAssets activates them only when the quality level is above 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class CQualityDependantAsset : MonoBehaviour
{
	private static List< GameObject > s_QualityDependantAssets = new List<GameObject>();

	void Start()
	{
		s_QualityDependantAssets.Add( this.gameObject );
	}

	void OnDestroy()
	{
		s_QualityDependantAssets.Remove( this.gameObject );
	}

	public static void RefreshQualityDepAssets()
	{
		foreach( GameObject o in s_QualityDependantAssets ) {
			o.SetActive( QualitySettings.GetQualityLevel() > 0 );
		}
	}
}
