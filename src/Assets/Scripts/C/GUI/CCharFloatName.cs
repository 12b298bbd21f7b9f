using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CCharFloatName : MonoBehaviour, IOnDemandUpdate
{
    // Public vars -------------------------------------------------------------
    public int                  m_CharIdx                               = -1;
    
    // GUI position data
    private Transform           m_ParentTransform                       = null;
    private Transform           m_Transform;
    
    // name props
	private string				m_ParentName;
	private GameObject			m_ParentGO							    = null;
	private CCharacter			m_ParentChar							= null;
    private Color               m_ParentNameColor                       = Color.white;
    
    // cuz we're inactive at start, comps are put off
	private UILabel				m_Label;
    
    // GUIFloatNames cam status
    public Camera               m_Camera                                = null;
    
    // inited after parent char is inited
    private bool				m_InitDone                              = false;
    private bool                m_NameSet                               = false;
    bool                        m_IsHidden                              = false;
    private bool                m_ParentIsActiveChar                    = false;
	private bool				m_InitScaleSet							= false;
	private GameObject			m_ActiveCharGO;
    
    // caching
    private Vector3             m_LastLocPos                            = new Vector3(0,0,0);
    private Vector3             m_LastCamPos                            = new Vector3(0,0,0);
    private Vector3				m_LastWorldPos;
	private Vector3				m_LastStratCamPos;
	private Quaternion			m_LastStratCamRot;

    // data shared by all instances of the class
    private static Camera       s_Camera                                = null;
    
	private Color				m_CurrentColor;
    private static bool         s_FloatingItemsDisabled                 = false;
    
    private Color               m_InitFadeColor = new Color(1.0f, 1.0f, 1.0f, 0.75f);
    private Color               m_ActiveColor = new Color(1.0f, 0.75f, 0.0f, 0.75f);
    private Color               m_InActiveColor = new Color(1.0f, 1.0f, 1.0f, 0.30f);
	
	/**********************************************************************
		static binders
	*/
    
	public static void InitFloatingNames()
	{
		// load floating names prefab
		GameObject obj = CTools.CreateGOFromRes("Prefabs/GUI/GUIFloatNames", "_GUIFloatNames", string.Empty);
		obj.transform.position = new Vector3(0.0f, -5000.0f, 0.0f);
	} // end method

	/**********************************************************************
		statics
	*/
    
	public static void ResetStaticVars()
	{
		// Cleared so the next level looks the GUI camera up again instead of holding a destroyed
		// one.
		s_Camera = null;
		s_FloatingItemsDisabled = false;
	} // end local

	/**********************************************************************
		monos
	*/
    
	private IEnumerator Start()
	{
        // destroy if non-playable level
        if (CLevelInit.IsPlayableLvl() == false)
        {
            gameObject.SetActive(false);
            yield break;
        } // end if

        // vars
        m_Label                     = transform.Find("Label").gameObject.GetComponent<UILabel>();
        m_Label.text                = string.Empty;

		// spin until we setup so characters are properly parented - I hope NGUI doesn't blow up when setting text
		yield return new WaitForSeconds(0.1f);

		// init 
		Init();

        // wait until we pick active char
        while (CCharacterManager.GetActiveCharIdx() == -1)
        {
            yield return new WaitForFixedUpdate();
        }

        // refresh display - this will report proper char
        RefreshLabel();

		// I don't know why but a render update is needed or gui / ui stuff gets offset
		m_Camera.enabled = false;
		m_Camera.enabled = true;
	}

	private void Init()
	{
		List<GameObject> temp = new List<GameObject>();
		// Collects Operator1 to Operator4 and stops at the first gap. m_CharIdx is 0-based, so
		// index 0 maps to Operator1.
		for (int i = 1; i < 5; i++)
		{
			GameObject go = GameObject.Find("_Characters/Operator" + (i));
			if (go == null)
				break;

			temp.Add(go);
		}

		// we init early... :(
		if (temp.Count == 0 || m_CharIdx >= temp.Count) 
			return;
		if (temp[m_CharIdx] == null)
			return;

		// turn on
		enabled = true;
        
        m_Transform                 = transform;
        m_ParentTransform           = temp[m_CharIdx].transform;
		m_ParentGO					= m_ParentTransform.gameObject;
		m_ParentChar				= m_ParentGO.GetComponent<CCharacter>();

		// disable tag for now, we know who they are from names
		m_ParentName				= CCharacterManager.GetNameForIdx(m_CharIdx);
		m_ParentNameColor           = CCharacterManager.GetOperatorColor(m_CharIdx);
        m_ParentNameColor = Color.white;
        m_Label.color = m_ParentNameColor;
        m_Label.effectStyle = UILabel.Effect.None;

		// plug into cam update on demand interface
		CCameraManager.AddUpdateAfter(this);

		m_InitDone					= true;

        // first move
        UpdateOnDemand();
	}

	void OnDestroy()
	{
        CCameraManager.RemoveUpdateAfter(this);
	}

    static public void RefreshLabels()
    {
        CCharFloatName[] objects = GameObject.FindObjectsOfType(typeof(CCharFloatName)) as CCharFloatName[];

        foreach (CCharFloatName obj in objects)
        {
            obj.RefreshLabel();
        } // end foreach
    } // end static method

	/// <summary>
	/// The leading [rrggbb] tag is an NGUI colour code: yellow for the active character, white
	/// otherwise.
	/// </summary>
	public void RefreshLabel()
	{
		if (m_ParentGO != null)
		{
			string active_color;
			if (m_ParentGO == CCharacterManager.GetActiveCharGO())
			{
				active_color = "[ffff00]";
			}
			else
			{
				active_color = "[ffffff]";
			}

			m_Label.text = active_color + m_ParentName;
		}
	}

	void CharDeadOrIncap()
	{
        // display nothing
        m_Label.enabled = false;
	} // end local

	/// <summary>
	/// Called after the camera update. A hidden label is parked at farAwayPos rather than
	/// deactivated, so this keeps running.
	/// </summary>
	public void UpdateOnDemand()
	{	
		// move out of view when we don't exist
		Vector3 farAwayPos = new Vector3(9999999.0f, 999999.0f, 99999.0f);
        if (CCameraManager.IsMapCameraActive() == false && !CLevelInit.IsLevelReadyToRun())
		{
			m_Transform.localPosition = farAwayPos;
			return;
		} // end if
  
		m_ActiveCharGO = CCharacterManager.GetActiveCharGO();

		// sizing is done on-demand when first example shows up (camera distance changes may result in screen being different aspect ratio - ignore it tho)
		if (m_InitScaleSet == false)
		{
			CGUIHUD.CacheFloatingObjects();
			if (CGUIHUD.UpdateFloatingHUDSize())
			{
				m_InitScaleSet = true;
			} // end if
		} // end if

		// somebody changed to this guy, so tell the world
		if (m_ParentIsActiveChar == false && m_ActiveCharGO == m_ParentGO)
		{
			m_ParentIsActiveChar = true;
			RefreshLabel();
		} // end if
		else if (m_ParentIsActiveChar == true && m_ActiveCharGO != m_ParentGO)
		{
			m_ParentIsActiveChar = false;
			RefreshLabel();
		} // end if

		if (m_InitDone)
		{
            // hide ( so long )
            if (!m_IsHidden && (CGUIIngameMenu.IsInGameMenuActive() || CGUIDatapad.IsDatapadActive() || s_FloatingItemsDisabled || 
				m_ParentChar.GetCurrState() == ECharStates.SLEEPING || 
                (CGUIActCharPanel.IsPanelVisible() && m_ActiveCharGO == m_ParentGO)))
            {
                m_IsHidden = true;

                m_Label.enabled = false;
                // Zeroing the cached world position forces a full recompute the next time the
                // label is shown.
                m_LastWorldPos = Vector3.zero;
            } // end if

            // unhide
            else if (m_IsHidden && !s_FloatingItemsDisabled && m_ParentChar.GetCurrState() != ECharStates.SLEEPING && (!CGUIActCharPanel.IsPanelVisible() || m_ActiveCharGO != m_ParentGO))
            {
                m_IsHidden = false;
                
                m_Label.enabled = true;
                RefreshCam();
            } // end if
			
            // abort
            if (m_IsHidden)
            {
                m_Transform.localPosition = farAwayPos;
				return;
            }

            if (m_NameSet == false)
            {
                RefreshLabel();
            	m_NameSet = true;

				// Runs once only: starts fully transparent and fades to m_InitFadeColor over 1
				// second.
				m_Label.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				TweenColor.Begin(m_Label.gameObject.transform.parent.gameObject, 1f, m_InitFadeColor);
            } // end if

			if (m_ActiveCharGO == m_ParentGO && CTurnManager.GetCurrState() == ETurnState.WAITING_FOR_PLR_ACTION)
			{
				// Compares against the cached colour so the label colour is not reassigned every
				// frame.
				if (m_CurrentColor != m_ActiveColor)
				{
					m_Label.color = m_ActiveColor;
					m_CurrentColor = m_ActiveColor;
				} // end if
			} // end if
			else
			{
				if (m_CurrentColor != m_InActiveColor)
				{
					m_Label.color = m_InActiveColor;
					m_CurrentColor = m_InActiveColor;
				} // end if
			} // end if

			Vector3 screenPos;

			if (CCameraManager.IsMapCameraActive())
			{
				// The map camera path aims 1.25 units toward -z and is never cached.
				screenPos = CCameraManager.GetMapCamera().WorldToScreenPoint(new Vector3(m_ParentTransform.position.x, m_ParentTransform.position.y, m_ParentTransform.position.z - 1.25f));
			}
			else
			{
				if (m_ActiveCharGO == null)
				{
					m_Transform.localPosition = farAwayPos;
					return;			
				} // end if

				// optimization - only update if cam / position changed
				Quaternion cameraRot = CCameraManager.GetStrategyCamRot();
				Vector3 worldPos = m_ParentTransform.position;
				Vector3 stratCamPos = CCameraManager.GetStrategyCamPos();

				// If neither the character nor the strategy camera moved, the last screen position
				// is reused.
				if (worldPos == m_LastWorldPos && stratCamPos == m_LastStratCamPos && cameraRot == m_LastStratCamRot)
				{
					m_Transform.localPosition = m_LastLocPos;
					return;
				} // end if

				screenPos = CCameraManager.GetStrategyCamCamComp().WorldToScreenPoint(worldPos);

				// cache values
				m_LastWorldPos = worldPos;
				m_LastStratCamPos = stratCamPos;
				m_LastStratCamRot = cameraRot;
			} // end if

			
			// Moves screen y from bottom-origin into [-height, 0], e.g. height 1080 and y 1000
			// gives -80. This always uses the strategy camera's height, even in map mode.
			screenPos.y = -CTools.GetScreenHeight(CCameraManager.GetStrategyCamCamComp()) + screenPos.y;
            
            // hide if behind world
            m_Label.enabled = screenPos.z > 0 ? true : false;
           
            // move - abs nec?
            m_Transform.localPosition = new Vector3(screenPos.x, screenPos.y, screenPos.z);

            // cache
            m_LastLocPos = m_Transform.localPosition;
        } // end if
	} // end method

	public void AddjustScaleAndPos(float scale)
	{
		if (m_ParentGO == null)
			return;

		// Example: scale 2 with a factor of 0.5 gives 1.
		scale *= CTools.GetPopButtonSizeFactor();
		
		gameObject.transform.localScale = new Vector3(scale, scale, scale);
	} // end method

	public static void EnableFloatingItems(bool enable)
    {
        s_FloatingItemsDisabled = !enable;
    }

    /// <summary>
    /// The camera is looked up lazily by path. Toggling enabled forces it to redraw.
    /// </summary>
    public static void RefreshCam()
    {
        if (!s_Camera)
        {
            s_Camera = GameObject.Find("_GUIFloatNames/GUIFNamesCamera").GetComponent<Camera>();
        } // end if

        // update camera
        if (s_Camera)
        {
            s_Camera.enabled = false;
            s_Camera.enabled = true;
        } // end if
    } // end static method
} // end class
