// Stand-in for the MOGA controller plug-in (the MogaInput wrapper and its ControllerState/ControllerVersion enums).
// A stand-in written from the game's call sites: no MOGA controller is ever connected, so the wrapper answers
// from the engine's Input (keys and axes of an ordinary gamepad) while gamepads are allowed.
using UnityEngine;

public enum ControllerState { Disconnected = 0, Connected = 1 }

public enum ControllerVersion { Pocket = 0, Pro = 1 }

public class MogaInput : MonoBehaviour
{
    public static bool s_GamepadAllowed = true;

    // The MOGA key/axis codes matter only with a MOGA controller connected.
    public static void RegisterInputKey(KeyCode key, int mogaKeyCode)
    {
    }

    public static void RegisterInputAxis(string axisName, int mogaAxisCode)
    {
    }

    public static int GetControllerState()
    {
        return (int)ControllerState.Disconnected;
    }

    public static int GetControllerSupportedVersion()
    {
        return -1;
    }

    public static bool GetKey(KeyCode key)
    {
        return s_GamepadAllowed && Input.GetKey(key);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return s_GamepadAllowed && Input.GetKeyDown(key);
    }

    public static float GetAxis(string axisName)
    {
        return s_GamepadAllowed ? Input.GetAxis(axisName) : 0f;
    }
}
