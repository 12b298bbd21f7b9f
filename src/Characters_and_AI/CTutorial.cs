using UnityEngine;

// Stage counter of the basic tutorial (boot camp level played in BASIC_TUTORIAL mode); the stage is kept in the save.
public class CTutorial
{
    private static int s_CurrTutorialStage = 0;

    public static bool IsActive()
    {
        return Application.loadedLevelName.Contains("Scene_0_0") &&
               CTransLevelData.GetLevelMode() == CTransLevelData.ELevelMode.BASIC_TUTORIAL;
    }

    public static int GetCurrTutorialStage()
    {
        return s_CurrTutorialStage;
    }

    public static void SetCurrTutorialStage(int stage)
    {
        s_CurrTutorialStage = stage;
    }

    public static void NextTutorialStep()
    {
        s_CurrTutorialStage++;
        Debug.Log("Tutorial stage " + s_CurrTutorialStage);
    }

    public static void ResetStaticVars()
    {
        s_CurrTutorialStage = 0;
    }
}
