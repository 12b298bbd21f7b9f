/*
 * Refresh finds every active CGUIColoredBcg and swaps each one's sprite texture to the basic color
 * button name for the active character index.
 */
using UnityEngine;

public class CGUIColoredBcg : MonoBehaviour
{
	//---------------------------------------------------------	
	void Start()
	{
		
	}

	//---------------------------------------------------------	
	private void RefreshMe()
	{
		string shader_name	= CGUIGame.GetBasicColorButtonName(CCharacterManager.GetActiveCharIdx(), false);
		CTools.ChangeSpriteTexture(gameObject, shader_name);
	}
	
    //---------------------------------------------------------	
    public static void Refresh()
    {
		CGUIColoredBcg[] hookups = FindObjectsOfType(typeof(CGUIColoredBcg)) as CGUIColoredBcg[];
		foreach (CGUIColoredBcg hookup in hookups)
			hookup.RefreshMe();
	}
}
