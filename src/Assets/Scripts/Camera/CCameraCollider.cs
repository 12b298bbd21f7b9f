/*
 * Switches a building's listed parts to a see-through shader and hides its other visible
 * renderers, or restores both. Start picks the shader for the platform, then walks the hierarchy
 * to record original shaders and collect the renderers to hide. ShowCollider applies a state to
 * one building, and ShowAllGhostObjects applies it to every instance while tracking the global
 * state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CCameraCollider : MonoBehaviour
{
	private const float c_TargetTrasparency = 0.25f;
	private const float c_TransparencyFadeTime = 0.2f;

	enum ERenderMode
	{
		NORMAL,
		TRANSPARENT
	}

	private bool m_UseAlphaShader = false;
	private Shader m_TransparencyShader = null;
	/// <summary>
	/// Keyed by GameObject name, so listed objects that share a name share one entry, and the last
	/// one recorded wins.
	/// </summary>
	private Dictionary<string, Shader> m_OriginShaders = new Dictionary<string, Shader>();
	/// <summary>
	/// Only renderers enabled at Start are collected, so parts hidden at start are left alone.
	/// </summary>
	private List<GameObject> m_HideObjects = new List<GameObject>();
	private Renderer m_MainMesh;
	private static bool s_GhostObjectsShown = false;  
	
	public static bool s_ReportMissingCollissions = false;

	public List<GameObject> m_TransparentObjects;
	public bool m_HideObjectsAfterFadeIn = false;

	/// <summary>
	/// Makes repeated requests for the current state do nothing.
	/// </summary>
	private bool m_InCollision = false;

	// Use this for initialization
	void Start()
	{		
		if(Application.platform == RuntimePlatform.IPhonePlayer
		   || Application.platform == RuntimePlatform.Android 
		   || Application.platform == RuntimePlatform.MetroPlayerARM 
		   || Application.platform == RuntimePlatform.PS3)
		{
			m_UseAlphaShader = true;
		}

		if(m_UseAlphaShader == false)
		{
			m_TransparencyShader = Shader.Find("AT/Houses_Special + FOW");
		}
		else
		{
			m_TransparencyShader = Shader.Find("AT/Unlit Transparent w Alpha");
		}

		ProcessChilds(transform);
		m_InCollision = false;
	}

	/// <summary>
	/// The body never yields except to exit, so all work runs in the first step after
	/// StartCoroutine.
	/// </summary>
	public IEnumerator ShowCollider(bool state)
	{
		if(m_InCollision == state)
			yield break;

		m_InCollision = state;

		for(int i = 0; i < m_TransparentObjects.Count; i++)
		{
			if (m_TransparentObjects[i] == null)
				continue;

			if (m_TransparentObjects[i].renderer)
			{
				CPhysicalLayers physLayerComp = m_TransparentObjects[i].GetComponent<CPhysicalLayers>();

				if(state) //fade to transparency
				{
					// Reactivates objects that the NORMAL switch may have deactivated when
					// m_HideObjectsAfterFadeIn is set.
					m_TransparentObjects[i].SetActive(true);
					m_TransparentObjects[i].renderer.enabled = true;
					SwitchShaders(m_TransparentObjects[i].renderer, ERenderMode.TRANSPARENT);
				}
				else //back to normal shader
				{
					SwitchShaders(m_TransparentObjects[i].renderer, ERenderMode.NORMAL);
				}
				
				if (physLayerComp)
				{
					// Keeps the object's physical layers in step with its transparency.
					physLayerComp.m_TransparentBuilding = state;
					physLayerComp.UpdateLayers();
				}

			}
		}

		for(int i = 0; i < m_HideObjects.Count; i++)
		{
			if (m_HideObjects[i].renderer)
			{
				m_HideObjects[i].renderer.enabled = !state;
			}
		}
	}

	private void SwitchShaders(Renderer r, ERenderMode mode)
	{
		
		switch (mode)
		{
			case ERenderMode.NORMAL:
				r.material.shader = m_OriginShaders[r.gameObject.name];
				if(m_HideObjectsAfterFadeIn)
				{
					r.gameObject.SetActive(false);
				}
				break;
			case ERenderMode.TRANSPARENT:
				r.material.shader = m_TransparencyShader;
				
				// The alpha shader takes a tint colour, while the other shader takes an _Alpha
				// value.
				if(m_UseAlphaShader)
				{
					r.material.SetColor("_Color", new Color(0.28f,0.28f,0.28f,0.58f));
				}
				else
				{
					r.material.SetFloat("_Alpha", c_TargetTrasparency);
				}
				break;
		}
	}



	/// <summary>
	/// Recurses depth-first from the root, which is processed too.
	/// </summary>
	private void ProcessChilds(Transform parent)
	{
		bool process = m_TransparentObjects.Contains(parent.gameObject);
		if (process)
		{
			if (parent.gameObject.renderer)
			{
				m_OriginShaders[parent.gameObject.name] = parent.gameObject.renderer.material.shader;
			}
		}
		else
		{
			if (parent.gameObject.renderer)
			{
				if (parent.gameObject.renderer.enabled)
				{
					m_HideObjects.Add(parent.gameObject);
				}
			}
		}

		for (int i = 0; i < parent.childCount; i++)
		{
			ProcessChilds(parent.GetChild(i));
		}
	}


	public static void ShowAllGhostObjects(bool show)
	{
		// The static flag stops a repeated state from being sent to every building again.
		if(show == s_GhostObjectsShown)
			return;

		CCameraCollider[] colliders = FindObjectsOfType(typeof(CCameraCollider)) as CCameraCollider[];
		foreach (CCameraCollider colliderScript in colliders)
		{
			colliderScript.StartCoroutine(colliderScript.ShowCollider(show));
		}

		s_GhostObjectsShown = show;
	}
	
	public static bool AreGhostObjectsShown()
	{
		return s_GhostObjectsShown;
	}
}
