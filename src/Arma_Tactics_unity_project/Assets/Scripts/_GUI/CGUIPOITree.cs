using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the map POI entries from trigger zones and keeps them in a static list until RemovePOIs.
/// </summary>
public class CGUIPOITree : MonoBehaviour 
{
	public GameObject m_ParentAnchor = null;
	
	private static CGUIPOITree 		s_Instance	= null;
	/// <summary>
	/// This list is static and survives scene loads. Only ResetStaticVars or RemovePOIs empty it.
	/// </summary>
	private static List<GameObject>	s_EntriesCreated = new List<GameObject>();
	
	private Camera m_Camera;
		
	void Awake() 
	{
		s_Instance	= this;
		
		//get the camera
		m_Camera = transform.Find("Camera").gameObject.GetComponent<Camera>();
		// The camera stays disabled until EnableCamera(true).
		EnableCamera(false);
	}
	
	public static void ResetStaticVars()
	{
		s_Instance			= null;
		s_EntriesCreated.Clear();
	}
	
	/// <summary>
	/// A zone needs m_CreatePOI and IsActive. Every non-empty condition must be true, and empty
	/// strings are ignored. Zones that fail their conditions get their map object hidden.
	/// </summary>
	public static void	CreatPOIs()
	{
		CTriggerZone[] 	TZones = FindObjectsOfType(typeof(CTriggerZone)) as CTriggerZone[];
		
		foreach(CTriggerZone TZone in TZones)
		{
			bool CondMet = true;
			
			if(TZone.m_CreatePOI && TZone.IsActive())
			{
				if(TZone.m_ActiveOnConditions.Length > 0)
				{
					//check if its activation conditions are met
					foreach(string condition in TZone.m_ActiveOnConditions) 
					{
						if(!string.IsNullOrEmpty(condition)) 
						{
							if(CConditions.IsTrue(condition) == false) 
							{
								CondMet = false;
								break;
							}
						}
					}
				}
				
				if(CondMet) 
				{
					//only create if the ent is active
					//get the world position of the entity
					Vector3	WorldPos;
					
					// Uses the parent object's position when one is assigned.
					if(TZone.m_ParentObject != null)
					{
						WorldPos = TZone.m_ParentObject.transform.position;
					}
					else
					{
						WorldPos = TZone.transform.position;
					}
				
					TZone.m_POIText = CText.RefreshString(TZone.m_POIText);
					
					//create the poi entry
					CreatePOIEntry(TZone.m_POIText, WorldPos);
					
					// and show the on map object
					TZone.EnableMapGO(true);
				}
				else
				{
					// and hide the on map object
					TZone.EnableMapGO(false);
				}
			}
		}
	}
	
	private static void CreatePOIEntry(string text, Vector3 world_pos)
	{
		//create a POI object
		GameObject entry =
            UnityEngine.Object.Instantiate(Resources.Load("Prefabs/GUI/GUIPOIEntry")) as GameObject;
		// Numbered by list count, so after RemovePOIs the numbering restarts at 0.
		entry.name = "POI Entry #" + s_EntriesCreated.Count;

		CGUIIntelPOI intel = entry.GetComponent<CGUIIntelPOI>();
		intel.Set(text, world_pos);
		
		//add to the entsanchorList
		entry.transform.parent = GameObject.Find("_GUIPOIs/Camera/AnchorTopLeft").transform;
		
		s_EntriesCreated.Add(entry);
	}
	
	public static void EnableCamera(bool enable)
	{
		s_Instance.m_Camera.enabled = enable;
	}
	
	/// <summary>
	/// Each entry leaves the camera manager's update list before it is destroyed. Calling CreatPOIs
	/// again without this adds a second set of entries.
	/// </summary>
	public static void RemovePOIs()
	{
		foreach(GameObject entry in s_EntriesCreated)
		{
			//remove the game objects entry from the update list
			CCameraManager.RemoveUpdateAfter(entry.GetComponent<CGUIIntelPOI>());
			
			UnityEngine.Object.Destroy(entry);
		}
		
		s_EntriesCreated.Clear();
	}
};
