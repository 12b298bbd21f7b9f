using UnityEngine;

// CLASS TEXT LABEL BELOW ITEMS ///////////
// CItemScreenText
//

public class CItemScreenText : MonoBehaviour, IOnDemandUpdate
{
	// We let our lovely designers set that one!
	// This is the color of the label to, like fadeout or
	// opaque etc. 
	public Color m_LabelColor = new Color();

	// Transform of this item.
	private Transform m_Transform = null;
	
	// The label to print
	private UILabel m_Label = null;
	private GameObject m_LabelGO = null;
	private Transform m_LabelGOTransform = null;
	private float m_LabelScaleAdjust = 0.08f;

	void Awake()
	{
		// Search for transform.
		m_Transform = transform;
	}

	// Use this for initialization
	void Start()
	{
		Init();
	}

	void OnEnable()
	{
		// Init runs in Start, after the first OnEnable, so the label is null then.
		if(m_Label)
		{
			m_Label.enabled = true;
		}
	}

	void OnDisable() 
	{
		if(m_Label)
		{
			m_Label.enabled = false;
		}
	}

	void OnDestroy()
	{
		Remove();
	}

	private void Init()
	{
		// Load the prefab from the resources.
		m_LabelGO = Instantiate( Resources.Load( "Prefabs/GUI/GUIItemScreenText" ) ) as GameObject;
		m_LabelGO.name = "ItemScreenText_" + gameObject.name;

		// Get the transform of the instance.
		m_LabelGOTransform = m_LabelGO.transform;

		// Now get the label.
		m_Label = m_LabelGO.GetComponent( typeof(UILabel) ) as UILabel;

		// Starts blank until SetText is called.
		SetText( "" );
		m_Label.enabled = true;

		// Assign by designer set color.
		m_Label.color = m_LabelColor;

		// Set parent container from own design.
		m_LabelGOTransform.parent = GameObject.Find("_GUIFloatNames/GUIFNamesCamera/Anchor").transform;
		
		// UpdateOnDemand then runs each frame until Remove. The y is shifted down by screen height
		// for the top-left anchor. Example: y 700 on a 768-high screen becomes -68.
		CCameraManager.AddUpdateAfter(this);
	}

	public void SetText( string text )
	{
		m_Label.text = text;
	}

	///////////////////////////////////////////////////// UPDATE ROUTINE

	// Called by the camera manager at the end of the update.
	// That is needed since we have to make sure that
	// we draw our number properly.
	public void UpdateOnDemand()
	{
		/* First, set the visibility of that label according to the animation phase in our
		 * pipeline.
		 */

		// Check for visibility. Cannot use per-animation-state since it triggers to fire after the
		// particles fly back - we do not want this. Instead we use this simple positioning system.
		// We check for ground text material only in zone mode.
		if (!Application.loadedLevelName.Contains("Scene_0_0") ||
		    CTransLevelData.GetLevelMode() != CTransLevelData.ELevelMode.EXP_ZONES)
		{
			// Outside Scene_0_0 or zone mode, both the label and this component switch off.
			// Re-enabling the component turns the label back on through OnEnable.
			m_Label.enabled = false;
			enabled = false;

			return;
		}

		/* Compute the screen position of the string.
		 */
		// Get the strategy camera. Use has to be active. Otherwise we don't draw floating numbers!
		Camera strategyCam = CCameraManager.GetStrategyCamera().GetCameraComponent();
		
		// Get the world position of the plot NPC.
		Vector3 stringWorldPos = m_Transform.position;
		
		// Map it to the camera.
		Vector3 screenPosition = strategyCam.WorldToScreenPoint( stringWorldPos );
		
		// Correct for the OpenGL mapping. Screen space points stem from the lower left edge of
		// the screen, this real-time text label is mapped to the top-left edge.
		screenPosition.y = - CTools.GetScreenHeight(strategyCam) + screenPosition.y;
		
		// Map it to the is item's (or its parent's) own 3d space, again with z = 0.
		m_LabelGOTransform.localPosition = new Vector3(	screenPosition.x, screenPosition.y, screenPosition.z );
	}

	public void AddjustScaleAndPos( float scale )
	{
		// Null before Init and after Remove.
		if( !m_LabelGOTransform ){
			return;
		}
		
		// Effective factor is 1.6 times scale times pop size. Example: scale 1, size factor 1
		// gives 1.6.
		scale = scale * CTools.GetPopButtonSizeFactor () * 20 * m_LabelScaleAdjust;
		
		m_LabelGOTransform.localScale = new Vector3( scale, scale, scale );
	}

	/// <summary>
	/// Also reached from OnDestroy, so it runs twice. The second pass finds the label references
	/// already null.
	/// </summary>
	public void Remove()
	{
		// Remove from update after list.
		CCameraManager.RemoveUpdateAfter(this);
		
		// Destroy the number instance. We don't want that.
		if(m_LabelGO)
		{
			Destroy( m_LabelGO );
		}
		m_LabelGO = null;
		m_LabelGOTransform = null;

		if(gameObject)
		{
			Destroy( gameObject );
		}
	}
}
