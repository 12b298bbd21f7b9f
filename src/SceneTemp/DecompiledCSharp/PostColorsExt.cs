/*
 * In play mode and in the editor, binds textureRamp as _RampTex on the inherited material for each
 * rendered image. It then blits the source image through that material into the destination.
 */
using UnityEngine;
[ExecuteInEditMode()]
[AddComponentMenu("Image Effects/Color Adjustments/Color Correction (Ramp)")]
public class PostColorsExt : ImageEffectBase
{
    public Texture textureRamp;
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        material.SetTexture("_RampTex", textureRamp);
        Graphics.Blit(source, destination, material);
    }
}
