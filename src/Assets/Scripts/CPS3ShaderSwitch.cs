using UnityEngine;

// Shader swaps of the PS3 port: on the PS3 a renderer's material takes the PS3 variant of its shader ("<shader name> PS3") when
// there is one. Every other platform (this desktop player) keeps the shaders as they are.
public class CPS3ShaderSwitch
{
    private const string c_PS3Suffix = " PS3";

    //-------------------------------------------------------------------
    // the GUI's renderers (under the NGUI panels)
    public static void SwitchNGUIShaders()
    {
        if (Application.platform != RuntimePlatform.PS3)
        {
            return;
        }
        foreach (UIPanel panel in Object.FindObjectsOfType(typeof(UIPanel)) as UIPanel[])
        {
            SwitchRendererShader(panel.gameObject);
        }
    }

    //-------------------------------------------------------------------
    public static void SwitchRendererShaders()
    {
        if (Application.platform != RuntimePlatform.PS3)
        {
            return;
        }
        foreach (Renderer rend in Object.FindObjectsOfType(typeof(Renderer)) as Renderer[])
        {
            SwitchShader(rend);
        }
    }

    //-------------------------------------------------------------------
    public static void SwitchRendererShader(GameObject go)
    {
        if (Application.platform != RuntimePlatform.PS3 || go == null)
        {
            return;
        }
        foreach (Renderer rend in go.GetComponentsInChildren<Renderer>())
        {
            SwitchShader(rend);
        }
    }

    //-------------------------------------------------------------------
    static void SwitchShader(Renderer rend)
    {
        if (rend.material == null || rend.material.shader == null)
        {
            return;
        }
        Shader ps3Shader = Shader.Find(rend.material.shader.name + c_PS3Suffix);
        if (ps3Shader != null)
        {
            rend.material.shader = ps3Shader;
        }
    }
}
