using UnityEngine;

// System setup of the PS3 port: the PS3 is played with its gamepad, so the game starts in gamepad mode there.
// Any other platform (this desktop player) has nothing to set up.
public class CPS3System
{
    //-------------------------------------------------------------------
    public static void Init()
    {
        if (Application.platform != RuntimePlatform.PS3)
        {
            return;
        }
        CControls.SetHasUsedGamePad(true);
    }
}
