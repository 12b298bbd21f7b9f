/*
 * Replaces the equip-screen preview model: it destroys the previous instance, loads a new one from
 * Resources and moves its renderers onto the armory shader. It then parents, places and scales the
 * model under a UI anchor chosen by the current scene, and puts it on the GUI camera layer. The
 * caller must keep the returned object and pass it back on the next call so the old model is
 * removed.
 */
using UnityEngine;

public class CItemPreview : MonoBehaviour
{
	public static GameObject PreviewModel(string itemPath, GameObject currPreviewModel)
	{
		if(currPreviewModel){
			Destroy(currPreviewModel);
		}
		
		//instantiate the weapon
		currPreviewModel = Instantiate(Resources.Load(itemPath)) as GameObject;
		
		//cache the shader props
		Texture diffMap = currPreviewModel.renderer.material.GetTexture("_MainTex");
		Texture normMap = currPreviewModel.renderer.material.GetTexture("_BumpMap");
		Texture brdfMap = currPreviewModel.renderer.material.GetTexture("_BRDFTex");
		// The diffuse, normal and BRDF maps are read before the shader is swapped and set again
		// afterwards, so the armory shader draws with the model's own textures.
		Shader previewShader = Shader.Find("AT/Armory");
		
		//kill the cloak shdr & switch to the armory shader
		currPreviewModel.renderer.material.shader = previewShader;
		currPreviewModel.renderer.material.SetTexture("_MainTex", diffMap);
		currPreviewModel.renderer.material.SetTexture("_BumpMap", normMap);
		currPreviewModel.renderer.material.SetTexture("_BRDFTex", brdfMap);
		
		//go through all direct children and do the same
		foreach(Transform childTrans in currPreviewModel.transform)
		{
			// Only direct children are visited, and for them only the diffuse map is carried over,
			// and only when one exists.
			if(childTrans.gameObject.renderer)
			{
				diffMap = childTrans.gameObject.renderer.material.GetTexture("_MainTex");
				childTrans.gameObject.renderer.material.shader = previewShader;
				if(diffMap){
					childTrans.gameObject.renderer.material.SetTexture("_MainTex", diffMap);
				}
			}
		}		

		if(!currPreviewModel){
			return null;
		}

		currPreviewModel.name = "PreviewModel";
		
		// Scenes whose name contains Scene_Starter use the 2D UI root anchor at scale 800; every
		// other scene uses the _GUIEquip object at scale 2000.
		if(Application.loadedLevelName.Contains("Scene_Starter"))
		{
			currPreviewModel.transform.parent = GameObject.Find("UI Root (2D)/Camera/Anchor").transform;
			
			currPreviewModel.transform.localPosition = new Vector3(-184f, 25.570f, -190f);
			currPreviewModel.transform.localScale = new Vector3(800.0f, 800.0f, 800.0f);
		}
		else
		{		
			currPreviewModel.transform.parent = GameObject.Find("_GUIEquip").transform;
			
			currPreviewModel.transform.localPosition = new Vector3(-416.1902f, 41.52832f, -154.4089f);
			currPreviewModel.transform.localScale = new Vector3(2000.0f, 2000.0f, 2000.0f);
		}
		currPreviewModel.transform.localEulerAngles = new Vector3(270.0f, 0.0f, 0.0f);
		
		currPreviewModel.AddComponent<CGUIEqPreviewItem>();
		
		// set the preview model to the armory camera layer
		currPreviewModel.layer = LayerMask.NameToLayer("GUI Cam");
		currPreviewModel.renderer.useLightProbes = false;
		
		// Only direct children that are active in the hierarchy get the layer and light-probe
		// change.
		foreach(Transform child in currPreviewModel.transform)
		{
			if(child.gameObject.activeInHierarchy)
			{
				child.gameObject.layer = LayerMask.NameToLayer("GUI Cam");
				if(child.renderer)
				{
					child.renderer.useLightProbes = false;
				}
			}
		}
		
		return currPreviewModel;
	}
}
