/*
 * Drives a second-camera status screen for the active soldier. It shows name, HP and action
 * points, weapon details, inventory icons, a block of game stats, and up to three portraits of
 * other awake soldiers that can be clicked to switch control. The screen stays dark until
 * RefreshScreen is first called after the player has received controls. That call enables its
 * camera and starts a loop that redraws everything once per second. Update raycasts a press into
 * the portrait colliders and passes the hit slot to ActivateSoldier, which switches soldiers only
 * when every game-state check passes.
 */
using UnityEngine;
using System.Collections;

public class CGUISecondaryScreen : MonoBehaviour {

	private static CGUISecondaryScreen s_Instance;
	
	public Transform m_CameraTransform;
	public Camera m_Camera;
	
	/// <summary>
	/// Edge flag for input: it is true while nothing is pressed, so a held touch or button runs the
	/// portrait raycast only on the frame the press begins.
	/// </summary>
	private bool m_TouchReset = true;
	
	public UILabel m_SoldierName;

	public UILabel m_SoldierBasicInfo;
	
	public UILabel m_SoldierWeaponName;
	public UISprite m_SoldierWeaponImg;
	public UISprite m_SoldierFaceImg;
	public UILabel m_SoldierWeaponAmmCount;
	public UILabel m_SoldierWeaponDesc;
	
	public UISprite[] m_InvItemsSprite = new UISprite[5];
	public UILabel[] m_InvItemsCount = new UILabel[5];
	
	public UILabel m_StatNames;
	public UILabel m_StatValues;
	
	
	public UISprite[] m_OtherSoldierFaces = new UISprite[3];
	public UILabel[] m_OtherSoldierName = new UILabel[3];
	/// <summary>
	/// Character index shown in each portrait slot, or -1 for an empty slot. Each refresh compares
	/// against it so a slot is redrawn only when its soldier changes, and ActivateSoldier reads it.
	/// </summary>
	public int[] m_OtherSoldierIdxs = new int[3];
	
	/// <summary>
	/// Set by the first RefreshScreen that gets past its guards, so the camera enable and the
	/// refresh loop each start only once.
	/// </summary>
	private bool m_IsInited;
	
	
	void Awake()
	{
		s_Instance = this;
		
		// The screen's camera (first child) stays off until RefreshScreen first passes its guards.
		transform.GetChild(0).camera.enabled = false;
		
		for(int i = 0; i < 3; i++)
		{
			m_OtherSoldierIdxs[i] = -1;
		}
	}

	/// <summary>
	/// Stat names are written once at the start. After that, the play-time stat is updated and
	/// every value redrawn each second for as long as this component runs the loop.
	/// </summary>
	IEnumerator RefreshLoop()
	{
		SetStatNames();

		while(true)
		{
			yield return new WaitForSeconds(1.0f);
			CLevelInit.RefreshTimePlayedStat();
			_RefreshScreen();
		}
	}

	
	void Update()
	{
		if(Input.touchCount > 0 || Input.GetMouseButton(0))
		{		
			if(m_TouchReset)
			{
				RaycastHit hit;
				
				// Rays reach 20 units. Colliders named Face1 to Face3 map to slots 0 to 2, and
				// other hits are ignored.
				if(Physics.Raycast(m_Camera.ScreenPointToRay(Input.mousePosition), out hit, 20.0f))
				{
					if(hit.collider.name == "Face1")
					{
						ActivateSoldier(0);
					}
					else if(hit.collider.name == "Face2")
					{
						ActivateSoldier(1);
					}
					else if(hit.collider.name == "Face3")
					{
						ActivateSoldier(2);
					}
				}
			}
			m_TouchReset = false;
		}
		else
		{
			m_TouchReset = true;
		}
	}

	void OnDestroy()
	{
		s_Instance = null;
	}


	public static void RefreshScreen(bool fullRefresh = false)
	{
		if(!s_Instance)
		{
			return;
		}

		Debug.Log("A");

		// Refresh requests made before the player has been given controls are dropped, and the
		// screen stays dark.
		if(CLevelInit.GetTimePlayerGotControls() <= 0.0f)
		{
			return;
		}
		Debug.Log("B");
		if(!s_Instance.m_IsInited)
		{
			s_Instance.m_IsInited = true;
			s_Instance.transform.GetChild(0).camera.enabled = true;

			s_Instance.StartCoroutine(s_Instance.RefreshLoop());
		}
			Debug.Log("C");

		// fullRefresh also rewrites the stat name column, which otherwise is set only when the
		// loop starts.
		if(fullRefresh)
		{
			s_Instance.SetStatNames();
		}
		s_Instance._RefreshScreen();
	}
	
	private void _RefreshScreen()
	{
		CCharacter activeChar = CCharacterManager.GetActiveChar();
		// With no active character nothing is redrawn, and the labels keep their previous text.
		if(!activeChar)
		{
			return;
		}
		
		CCharData charData = activeChar.GetCharDataComponent();
		CCharWeaponManager weaponManager = activeChar.GetWeaponManagerComponent();
		
		m_SoldierName.text = CCharacterManager.GetFullNameForIdx(CCharacterManager.GetActiveCharIdx());

		
		m_SoldierBasicInfo.text = charData.GetHP() + "/" + charData.GetMaxHP() + 				
								  "\n" + CText.GetText("ACTION_POINTS_ABBREV") + ": " + charData.GetCurrAP() + "/" + charData.GetMaxAP();
		
		m_SoldierWeaponDesc.text = weaponManager.GetWeaponDesc();
		m_SoldierWeaponName.text = weaponManager.GetWeaponName();
		m_SoldierWeaponImg.spriteName = weaponManager.GetWeaponIconName();
		
		m_SoldierWeaponAmmCount.text = weaponManager.GetAmmoCount() + "/" + weaponManager.GetAmmoMaxCount();
		
		m_SoldierFaceImg.spriteName = CCharacterManager.GetPortraitBitmapNameForIdx(CCharacterManager.GetActiveCharIdx());

		
		// Each value line pairs with the name line at the same position in SetStatNames, so the
		// two lists must keep the same order.
		m_StatValues.text = string.Empty;
		m_StatValues.text += CStats.GetStatValInString(EStats.TIME_PLAYED, true)  + "\n";
		m_StatValues.text += CStats.GetStatValInString(EStats.TURNS_PLAYED, false) + "\n";
		m_StatValues.text += CStats.GetStatValInString(EStats.OPERATORS_TIMES_FIRED, false) + "\n";
		m_StatValues.text += CStats.GetStatValInString(EStats.OPERATORS_ENEMIES_KILLED_TOTAL, false) + "\n";
		m_StatValues.text += CStats.GetStatValInString(EStats.OPERATORS_ACCURACY, false) + "\n";
		
		RefreshOtherSoldiers();
		
		RefreshInventory();
	}
	
	private void SetStatNames()
	{
		m_StatNames.text = string.Empty;
		m_StatNames.text += CText.GetText("STATS_TIME_PLAYED") + "\n";
		m_StatNames.text += CText.GetText("STATS_TURNS_PLAYED") + "\n";
		m_StatNames.text += CText.GetText("STATS_TIMES_FIRED") + "\n";
		m_StatNames.text += CText.GetText("STATS_ENM_KILLED") + "\n";
		m_StatNames.text += CText.GetText("STATS_ACCURACY") + "\n";
	}
	
	private void RefreshOtherSoldiers()
	{
		int[] activeSoldsIdxs = new int[4];
		int soldsPointer = 0;
		
		// Only the first three entries are read below. Any entry that is not filled keeps -1 and
		// marks an empty slot.
		for(int i = 0; i < 3; i++)
		{
			activeSoldsIdxs[i] = -1;
		}
		
		// Fills slots in character index order from 0 to 3, skipping the active character, missing
		// characters and sleeping ones.
		for(int i = 0; i < 4; i++)
    	{
			if(CCharacterManager.GetActiveCharIdx() == i)
			{
				continue;
			}

			CCharacter soldChar = CCharacterManager.GetCharForIdx(i);
			if(!soldChar)
			{
				continue;
			}

			if(soldChar.GetStateManagerComponent().GetCharState() != ECharStates.SLEEPING)
			{
				activeSoldsIdxs[soldsPointer] = i;
				soldsPointer++;
			}
		}

		for(int i = 0; i < 3; i++)
		{
			if(activeSoldsIdxs[i] == -1)
			{
				m_OtherSoldierFaces[i].enabled = false;
				m_OtherSoldierName[i].enabled = false;
				m_OtherSoldierIdxs[i] = -1;
			}
			else if(activeSoldsIdxs[i] != m_OtherSoldierIdxs[i])
			{			
				m_OtherSoldierIdxs[i] = activeSoldsIdxs[i];

				m_OtherSoldierFaces[i].enabled = true;
				m_OtherSoldierName[i].enabled = true;
				
				m_OtherSoldierFaces[i].spriteName = CCharacterManager.GetPortraitBitmapNameForIdx(m_OtherSoldierIdxs[i]);
				m_OtherSoldierName[i].text = CCharacterManager.GetNameForIdx(m_OtherSoldierIdxs[i]);

				CCharacter tmpChar = CCharacterManager.GetCharForIdx(m_OtherSoldierIdxs[i]);
				// Soldiers with no action points, or incapacitated ones, get a face at 40 percent
				// opacity, and the name takes the same color.
				if(tmpChar.GetCharDataComponent().GetCurrAP() < 1 || tmpChar.GetStateManagerComponent().GetCharState() == ECharStates.INCAPACITATED)
				{
					m_OtherSoldierFaces[i].color = new Color(1.0f,1.0f,1.0f,0.4f);
				}
				else
				{
					m_OtherSoldierFaces[i].color = Color.white;
				}
				m_OtherSoldierName[i].color = m_OtherSoldierFaces[i].color;
			}
		}
	}
	
	void PressedSold1()
	{
		
	}
	void PressedSold2()
	{
		
	}
	void PressedSold3()
	{
		
	}
	
	/// <summary>
	/// Switches control to the soldier in the given slot only when all of these hold: it is the
	/// player's turn, the game is not paused, and no head cam, mission text, talk, equip screen or
	/// gamepad overlay is showing. The soldier must also have at least one action point. Otherwise
	/// the press does nothing.
	/// </summary>
	void ActivateSoldier(int idx)
	{
		if(m_OtherSoldierIdxs[idx] == -1)
		{
			return;
		}
		
		CCharacter tmpChar = CCharacterManager.GetCharForIdx(m_OtherSoldierIdxs[idx]);
		if(!tmpChar)
		{
			return;
		}
		
		if(CTurnManager.GetCurrState() != ETurnState.WAITING_FOR_PLR_ACTION)
		{
			return;
		}
		
		if(Time.timeScale == 0)
		{
			return;
		}
		
		if(CHeadCam.IsHeadCamActive())
		{
			return;
		}
		
		if(CGUIHUD.IsMissionTextVisible())
		{
			return;
		}
		
		if(CGUIHUD.IsMissionEndTextVisible())
		{
			return;
		}
		
		if(CGUICharIngameTalk.IsActive())
		{
			return;
		}
		
		if(CGUIEquipScreen.IsEquipScreenActive())
		{
			return;
		}
		
		if(CGUIDatapad.AreGamePadControlsVisible())
		{
			return;
		}
		
		if(tmpChar.GetCharDataComponent().GetCurrAP() < 1)
		{
			return;
		}
		
		CControlEvents.ProcessControlEvents("SetActiveChar", m_OtherSoldierIdxs[idx], false, Vector3.zero, -1, string.Empty);
	}
	
	private void RefreshInventory()
	{
		CCharInventory tmpInv = CCharacterManager.GetActiveChar().GetInventoryComponent();
		int totalItems = tmpInv.GetTotalItemsInInv();
		int iconPointer = 0;

		// Inventory item indices start at 1: after skipping 0, i runs 1 to 5 and fills icon slots
		// 0 to 4. With two items, slots 0 and 1 show items 1 and 2, and slots 2 to 4 are hidden.
		for(int i = 0; i < m_InvItemsSprite.Length + 1; i++)
		{
			if(i==0)
			{
				continue;
			}

			if(i > 0 && i <= totalItems)
			{
				m_InvItemsSprite[iconPointer].enabled = true;
				m_InvItemsCount[iconPointer].enabled  = true;

				m_InvItemsSprite[iconPointer].spriteName = tmpInv.GetItemActionBitmapName(i);
				m_InvItemsSprite[iconPointer].color = Color.black;
				m_InvItemsCount[iconPointer].text        = tmpInv.GetItemCount(i).ToString();

				iconPointer++;
			}
			else
			{
				m_InvItemsSprite[iconPointer].enabled = false;
				m_InvItemsCount[iconPointer].enabled  = false;

				iconPointer++;
			}
		}
	}

}
