/*
 * Shows the active character's weapon name and remaining ammo as a filled bar, through static
 * calls on one registered instance.
 */
using UnityEngine;

public class CGUIWeaponBar : MonoBehaviour 
{
	public UnityEngine.GameObject m_WeaponBar;
	
	public UIFilledSprite m_WeaponBarBar;
	public UILabel m_WeaponBarLabel;

	private static CGUIWeaponBar s_Instance;

	void Awake()
	{
		s_Instance = this;
	}
	
	public static void ResetStaticVars()
	{
		s_Instance = null;
	}
	
	public static void RefreshWeaponBar()
	{
		CCharWeaponManager tmpManager = CCharacterManager.GetActiveChar().GetWeaponManagerComponent();
	
		// Fill is ammo over max ammo, so 12 of 30 gives 0.4. Float division means a max of zero
		// gives Infinity or NaN, not an exception.
		s_Instance.m_WeaponBarBar.fillAmount = (float)tmpManager.GetAmmoCount() / (float)tmpManager.GetAmmoMaxCount();
		s_Instance.m_WeaponBarLabel.text = tmpManager.GetWeaponName();
	}
	
	public static void Enable(bool show)
	{
		s_Instance.m_WeaponBar.SetActive(show);
		s_Instance.m_WeaponBarBar.enabled = show;
		s_Instance.m_WeaponBarLabel.enabled = show;
	}
}
