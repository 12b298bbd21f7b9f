/*
 * Drives one character's portrait button in the HUD. Awake caches the child widgets by fixed
 * paths. RefreshButton reads the character at m_CharIdx from CCharacterManager and fills in the
 * name, HP, ammo, weapon icon and action-point boxes. It also tweens every widget's alpha and
 * shifts the button vertically so the active character stands out, and tints the background red
 * while the character is incapacitated. A shared static stores the previously active index one
 * frame later through a coroutine. Zero ammo starts a looping coroutine that blinks the ammo label
 * until ammo is non-zero again.
 */
using UnityEngine;
using System.Collections;

public class CGUIOperatorButton : MonoBehaviour 
{						
	/// <summary>
	/// Index into CCharacterManager, -1 until assigned through SetCharIdx or the inspector.
	/// RefreshButton looks the character up by it, so it must be valid before any refresh.
	/// </summary>
	public int		m_CharIdx = -1;
		
	//associated controls
	private GameObject		m_APBox1 = null;
	private GameObject		m_APBox2 = null;
	
	private UISprite		m_Bcg		= null;
	private UILabel 		m_Name 		= null;
	private UISlider		m_HPBar 	= null;
	private UILabel 		m_HPBarLabel= null;
	private UISlider		m_WeaponBar	= null;	
	private UILabel 		m_WeaponBarLabel = null;
	private UISprite		m_WeaponImage 	 = null;
	/// <summary>
	/// Incapacitated state from the previous refresh. A change sets the fade path so the background
	/// tint is tweened again.
	/// </summary>
	private bool			m_WasIncapacitated = false;
	
	/// <summary>
	/// True while the BlinkAmmoLabel coroutine runs, so a second blink loop is never started on top
	/// of it.
	/// </summary>
	private bool			m_AmmoBlinkActive = false;
	
		
	//selected and descelected properties
	private float	m_InactiveAlpha	= 0.6f;
	/// <summary>
	/// Duration in seconds of each colour tween that RefreshButton starts.
	/// </summary>
	private float	m_ChangeTime	= 0.2f;
	Color			m_IncapacitatedColor	= new Color(0.7f, 0.0f, 0.0f, 1.0f);
	/// <summary>
	/// Local Y of the button when its character is active or inactive. RefreshButton overwrites
	/// both from CGUIHUD.LargeGUINeeded, for example -56/-61 for the large layout.
	/// </summary>
	private float 	m_SelectedY 	= -66f;
	private float	m_DefaultY		= -71f;
	
	//static vars
	static int		s_PrevSelCharIdx = -1;
	
	/// <summary>
	/// Child names are fixed. A missing child makes Find return null, and the member access that
	/// follows throws.
	/// </summary>
	void Awake()
	{
		m_APBox1 		= transform.Find("APBox1").gameObject;
		m_APBox2 		= transform.Find("APBox2").gameObject;
		m_WeaponImage	= transform.Find("WeaponIcon").GetComponent<UISprite>();
		m_Name			= transform.Find("Name").GetComponent<UILabel>();
		m_HPBar			= transform.Find("HPBar").GetComponent<UISlider>();
		m_HPBarLabel	= transform.Find("HPBar/HPLabel").GetComponent<UILabel>();
		m_WeaponBar		= transform.Find("WeaponBar").GetComponent<UISlider>();
		m_WeaponBarLabel= transform.Find("WeaponBar/Label").GetComponent<UILabel>();
		m_Bcg			= transform.Find("Bcg").GetComponent<UISprite>();
	}
	
	public void RefreshButton(bool doFade = false, bool activate = false)
	{
		// Both layouts keep the selected Y exactly 5 units above the default Y (-56 vs -61, -66 vs
		// -71).
		if(CGUIHUD.LargeGUINeeded())
		{
			m_SelectedY 			= -56f;
			m_DefaultY				= -61f;
		}
		else
		{
			m_SelectedY 			= -66f;
			m_DefaultY				= -71f;	
		}
		
		doFade = true;
		
		if(s_PrevSelCharIdx != CCharacterManager.GetActiveCharIdx())
		{
			doFade = true;
		}
		
		Vector3 VecTemp;
		float	FloatTemp = 1f;
		
		// A SLEEPING character, by either GetCharState or GetCurrState, hides the button and skips
		// the rest of the refresh.
		if(CCharacterManager.GetCharForIdx(m_CharIdx).GetCharState() == ECharStates.SLEEPING)
		{
			gameObject.SetActive(false);	
			return;
		}
		
		CCharacter Char = CCharacterManager.GetCharForIdx(m_CharIdx);
		if(Char.GetCurrState() == ECharStates.SLEEPING)
		{
			gameObject.SetActive(false);	
			return;
		}
		
		// An inactive button is only brought back when the caller passes activate. Otherwise it
		// stays hidden and none of its widgets are touched.
		if(!gameObject.activeInHierarchy)
		{
			if(activate)
			{
				gameObject.SetActive(true);
			}
			else
			{
				return;
			}			
		}
		
		bool incapacitated = Char.GetCurrState() == ECharStates.INCAPACITATED;
		if(incapacitated != m_WasIncapacitated)
		{
			doFade = true;
		}
				
		m_WasIncapacitated = incapacitated;
		
		VecTemp	= gameObject.transform.localPosition;
		
		CCharData PacketHP				= Char.GetCharDataComponent();
		CCharWeaponManager WeaponMngr	= Char.GetWeaponManagerComponent();
		
		// -1 selects the normal "HP/max HP" label. Any other value is shown in the HP label as "<
		// n >".
		int		TurnsBeforeDies			= PacketHP.GetTurnsBeforeDies();
		
		if(doFade)
		{
			// Inactive buttons get m_InactiveAlpha (0.6) and the lower Y. The active one gets
			// alpha 1 and the raised Y.
			if(CCharacterManager.GetActiveCharIdx() != m_CharIdx)
			{
				FloatTemp 	= m_InactiveAlpha;
				
				gameObject.transform.localPosition 	= new Vector3(VecTemp.x, m_DefaultY, VecTemp.z);
			}
			else
			{
				FloatTemp 	= 1f;
				
				gameObject.transform.localPosition 	= new Vector3(VecTemp.x, m_SelectedY, VecTemp.z);
			}
			
			// The background keeps its red tint while incapacitated, but uses the same alpha as
			// the other widgets.
			if(incapacitated)
			{
				TweenColor.Begin(m_Bcg.gameObject, m_ChangeTime, new Color(m_IncapacitatedColor.r, m_IncapacitatedColor.g, m_IncapacitatedColor.b, FloatTemp));
			}
			else
			{
				TweenColor.Begin(m_Bcg.gameObject, m_ChangeTime, new Color(1f, 1f, 1f, FloatTemp));
			}
			
			TweenColor.Begin(m_APBox1.gameObject, 		m_ChangeTime, new Color(1f, 1f, 1f, FloatTemp));
			TweenColor.Begin(m_APBox2.gameObject, 		m_ChangeTime, new Color(1f, 1f, 1f, FloatTemp));
			TweenColor.Begin(m_WeaponImage.gameObject,	m_ChangeTime, new Color(1f, 1f, 1f, FloatTemp));
			
			TweenColor.Begin(m_HPBar.gameObject, 		m_ChangeTime, new Color(1f, 1f, 1f, FloatTemp));
			TweenColor.Begin(m_WeaponBar.gameObject, 	m_ChangeTime, new Color(1f, 1f, 1f, FloatTemp));
		
			// The active character's name fades to green, all others to black.
			if(CCharacterManager.GetActiveCharIdx() == m_CharIdx)
			{
				TweenColor.Begin(m_Name.gameObject, 		m_ChangeTime, new Color(0.0f, 0.5f, 0.1f, FloatTemp));
			}
			else
			{
				TweenColor.Begin(m_Name.gameObject, 		m_ChangeTime, new Color(0.0f, 0.0f, 0.0f, FloatTemp));
			}
			
			if(TurnsBeforeDies == -1)
			{
				TweenColor.Begin(m_HPBarLabel.gameObject, 	m_ChangeTime, new Color(0.0f, 0.0f, 0.0f, FloatTemp));
			}
			else
			{
				TweenColor.Begin(m_HPBarLabel.gameObject, 	m_ChangeTime, new Color(0, 0, 0, FloatTemp));
			}
			
			TweenColor.Begin(m_WeaponBarLabel.gameObject, 	m_ChangeTime, new Color(0, 0, 0, FloatTemp));
		}

		m_Name.text				= CCharacterManager.GetNameForIdx(m_CharIdx);	
		m_WeaponBarLabel.text	= WeaponMngr.GetAmmoCountFormatedString();
		
		if(TurnsBeforeDies == -1)
		{
			m_HPBarLabel.color	= Color.black;
			m_HPBarLabel.text	= PacketHP.GetHP() + "/" + PacketHP.GetMaxHP();
		}
		else
		{
			m_HPBarLabel.color	= Color.black;
			m_HPBarLabel.text	= "< " + TurnsBeforeDies + " >";
		}
		
		// Ammo fraction for the slider, with float casts so integer counts don't truncate. For
		// example, 3 of 10 rounds gives 0.3.
		m_WeaponBar.value 		= (float)WeaponMngr.GetAmmoCount()/(float)WeaponMngr.GetAmmoMaxCount();
		m_HPBar.value 			= PacketHP.GetHP()/PacketHP.GetMaxHP();
		m_WeaponImage.spriteName= WeaponMngr.GetWeaponIconName();
		
		// Two boxes show action points: 2 or more shows both, 1 shows only APBox2, and 0 hides
		// both.
		m_APBox1.SetActive((PacketHP.GetCurrAP() >= 2));
		m_APBox2.SetActive((PacketHP.GetCurrAP() >= 1));
		
		// StartCoroutine needs an active GameObject, hence the activeInHierarchy check.
		if(CCharacterManager.GetActiveCharIdx() != m_CharIdx && this.gameObject.activeInHierarchy)
		{
			StartCoroutine(SetPrevActCharIdx());
		}
		
		// Starts the blink loop when ammo reaches zero unless it already runs. Once ammo is
		// non-zero it stops the loop by name, which only works because InitBlinkAnim started it
		// with the string overload.
		if(CCharacterManager.GetCharForIdx(m_CharIdx).GetWeaponManagerComponent().GetAmmoCount() == 0)
		{
			if(!m_AmmoBlinkActive)
			{
				InitBlinkAnim();
			}
		}
		else if(m_AmmoBlinkActive)
		{
			StopCoroutine("BlinkAmmoLabel");
			m_AmmoBlinkActive = false;
		}
		
	}
	
	/// <summary>
	/// Waits one frame before storing the active index in the shared static, so other buttons
	/// refreshed in the same frame still read the old value.
	/// </summary>
	IEnumerator SetPrevActCharIdx()
	{
		yield return 0;	
		s_PrevSelCharIdx = CCharacterManager.GetActiveCharIdx();
	}
	
	/// <summary>
	/// Sets the background to dark red at full alpha, then tweens it back to white over one second.
	/// </summary>
	public void ShowHitEffect()
	{
		m_Bcg.color	= new Color(0.5f, 0.0f, 0.0f, 1.0f); //red color

		TweenColor.Begin(m_Bcg.gameObject, 1.0f, Color.white);
	}
	
	public void InitBlinkAnim()
	{
		StartCoroutine("BlinkAmmoLabel");
	}
	
	/// <summary>
	/// Endless loop that tweens the ammo label to red and to black every 0.4 s, a 0.8 s cycle. It
	/// ends only through StopCoroutine or when the object is disabled.
	/// </summary>
	IEnumerator BlinkAmmoLabel()
	{
		m_AmmoBlinkActive = true;
		while(true)
		{
			TweenColor.Begin(m_WeaponBarLabel.gameObject,	0.4f, Color.red);
			yield return new WaitForSeconds(0.4f);
			TweenColor.Begin(m_WeaponBarLabel.gameObject,	0.4f, Color.black);
			yield return new WaitForSeconds(0.4f);
		}
	}
	
	//accessors
	public int GetCharIdx()					{ return m_CharIdx; }
	public void SetCharIdx(int newIdx)		{ m_CharIdx = newIdx; }
};
