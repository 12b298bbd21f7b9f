/*
 * SwitchShaders has an empty body, so either flag value changes nothing.
 */
using UnityEngine;
public class CShaderSwitch : MonoBehaviour
{
    public static void SwitchShaders(bool useEnhanced)
    {
    }
}
