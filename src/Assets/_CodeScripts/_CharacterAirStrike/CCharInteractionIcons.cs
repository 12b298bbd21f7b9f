/*
 * Shows a row of clickable interaction icons that follows this object on screen. The icons are
 * heal, morphine, knife and loot. CreateIcons takes a bit mask built from EInteractIcons, builds
 * one GUI entry per set bit, and registers with the camera manager so that UpdateOnDemand is
 * called. RemoveIntIcons destroys the entries and unregisters. UpdateOnDemand projects the
 * object's position to screen space and spreads the icons sideways, using offsets chosen while
 * they were created.
 */
using UnityEngine;
using System.Collections.Generic;

public class CCharInteractionIcons : MonoBehaviour, IOnDemandUpdate
{
	/// <summary>
	/// Each value is a single bit, so icons combine with OR; for example MEDKIT | KNIFE gives 5.
	/// </summary>
	public enum EInteractIcons
	{
		MEDKIT = 1,
		MORFIN = 2,
		KNIFE = 4,
		LOOT = 8
	}
	
	private List<GameObject> m_IconsCreated		= new List<GameObject>();
	
	private Transform m_Transform				= null;
	
	/// <summary>
	/// Bit mask of the icons now shown. 0 means none, and RemoveIntIcons uses that to skip its
	/// work.
	/// </summary>
	private uint m_ExistingIcons				= 0;
	/// <summary>
	/// Horizontal offsets in GUI units, indexed in the order the icons were created.
	/// </summary>
	private int[] m_IconXpos					= new int[4];
	private float m_ScaleFactor					= 0.0f;
	
	private void Awake()
	{
		m_Transform 		= transform;
	}
	
	public void CreateIcons(uint icons, GameObject targetGo = null)
	{
		// The requested mask matches the icons already shown, so they are kept as they are.
		if(m_ExistingIcons == icons)
			return;
		
		// Rebuilding from scratch keeps the list in bit order MEDKIT, MORFIN, KNIFE, LOOT, which
		// the offsets depend on. For example, mask 5 creates MEDKIT and then KNIFE, placed at -28
		// and +28.
		RemoveIntIcons();
		
		if( (icons & (uint)EInteractIcons.MEDKIT) != 0)
			CreateIcon(EInteractIcons.MEDKIT, targetGo);
		
		if( (icons & (uint)EInteractIcons.MORFIN) != 0)
			CreateIcon(EInteractIcons.MORFIN, targetGo);

		if( (icons & (uint)EInteractIcons.KNIFE) != 0)
			CreateIcon(EInteractIcons.KNIFE, targetGo);
		
		if( (icons & (uint)EInteractIcons.LOOT) != 0)
			CreateIcon(EInteractIcons.LOOT, targetGo);
		
		m_ExistingIcons = icons;
		
		CCameraManager.AddUpdateAfter(this);
	}
	
	private void CreateIcon(EInteractIcons iconType, GameObject targetGo = null)
	{
		GameObject go 				= Instantiate(Resources.Load("Prefabs/GUI/GUIInteractIconEntry")) as GameObject;
		// Parented under the floating-names camera anchor, so the localPosition set in
		// UpdateOnDemand is in that anchor's space.
		go.transform.parent			= GameObject.Find("_GUIFloatNames/GUIFNamesCamera/Anchor").transform;
		go.name						= "InteractIcon_" + gameObject.name;
		go.transform.localPosition	= Vector3.zero;
		
		m_IconsCreated.Add(go);
		
		if(! CTools.PlayedOnComputer()) 
		{
			if(go.collider)
				go.collider.enabled	= false;
		}
		
		CGUIInteractIcon cgui_int_icon 	= go.GetComponent<CGUIInteractIcon>();
		UISprite icon 					= go.transform.Find("Icon").gameObject.GetComponent<UISprite>();
		
		// The object the click action is meant for; it stays null when no target is given.
		cgui_int_icon.m_BoundToGameObject = targetGo;
		
		switch(iconType)
		{
		case EInteractIcons.MEDKIT:
			icon.GetComponent<UISprite>().spriteName = "Heal_W";
			cgui_int_icon.m_EventOnClicked = "HealNearChar";
			break;
		case EInteractIcons.MORFIN:
			icon.GetComponent<UISprite>().spriteName = "Morphine_W";
			cgui_int_icon.m_EventOnClicked = "UseMorphine";
			break;
		case EInteractIcons.KNIFE:
			icon.GetComponent<UISprite>().spriteName = "Knife_W";
			cgui_int_icon.m_EventOnClicked = "KnifeAttackSelEnemy";
			break;
		case EInteractIcons.LOOT:
			icon.GetComponent<UISprite>().spriteName = "Inspect_W";
			cgui_int_icon.m_EventOnClicked = "LootNearObj";
			break;
		}
		
		// Adapt positions
		switch(m_IconsCreated.Count)
		{
		// Offsets are rewritten for the current count each time an icon is added, so after the
		// last CreateIcon they fit the final number of icons.
		case 1:
			m_IconXpos[0] = 0;
			break;
		case 2:
			m_IconXpos[0] = -28;
			m_IconXpos[1] = 28;
			break;
		case 3:
			m_IconXpos[0] = -58;
			m_IconXpos[1] = -10;
			m_IconXpos[2] = 38;
			break;
		}
			
		
		// The result is the same for every icon; UpdateOnDemand multiplies it with the floating
		// HUD scale for the object's position.
		m_ScaleFactor = 2.5f * CTools.GetPopButtonSizeFactor();
	}
	
	public void RemoveIntIcons()
	{
		if(m_ExistingIcons == 0)
			return;
		
		foreach(GameObject go in m_IconsCreated)
		{
			Destroy(go);
		}
		
		m_IconsCreated.Clear();
		
		m_ExistingIcons = 0;
		
		CCameraManager.RemoveUpdateAfter(this);
	}
	
	
	public void UpdateOnDemand()
	{
		// Positioning runs only when the map camera is active or the level is ready to run.
		if(	(! CCameraManager.IsMapCameraActive()) 
			&& (! CLevelInit.IsLevelReadyToRun()))
			return;
		
		Vector3 pos				= Vector3.zero;
		
		float scale_factor		= CGUIHUD.GetFloatingHUDScaleFactor(m_Transform.position) * m_ScaleFactor;
		
		// The row is anchored half a unit below the object's pivot.
		Vector3 pos_to_use		= m_Transform.position + new Vector3(0, -0.5f, 0);
	
		Camera cam				= CCameraManager.GetStrategyCamera().GetCameraComponent();
		pos						= cam.WorldToScreenPoint(pos_to_use);  
		// Makes y relative to the top edge of the screen. For example, a screen height of 768 and
		// pos.y of 600 give -168.
		pos.y					= -CTools.GetScreenHeight(cam) + pos.y;
		
		int count				= 0;
		
		foreach(GameObject go in m_IconsCreated)
		{

			// count walks m_IconXpos in step with the list, so each icon keeps the offset of its
			// creation slot.
			go.transform.localScale 	= new Vector3(scale_factor, scale_factor, scale_factor);
			go.transform.localPosition 	= new Vector3(pos.x + m_IconXpos[count], 
														pos.y, 
														pos.z);
			count++;
		}
	}
}
