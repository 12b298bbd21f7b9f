// Stand-in for the Unity Standard Assets image effects (ImageEffectBase, Bloom, DepthOfFieldScatter, ColorCorrectionCurves).
// A stand-in written from the game's call sites: plain components that draw nothing.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
    public Shader shader;

    private Material m_Material;

    protected Material material
    {
        get
        {
            if (m_Material == null)
            {
                m_Material = new Material(shader);
            }
            return m_Material;
        }
    }
}

public class Bloom : MonoBehaviour
{
}

public class DepthOfFieldScatter : MonoBehaviour
{
}

public class ColorCorrectionCurves : MonoBehaviour
{
}
