using UnityEngine;

// One clickable interaction icon (heal, morphine, knife, loot) floating over a character or a loot box; the root of the
// Prefabs/GUI/GUIInteractIconEntry prefab, which has a collider and the child "Icon" (UISprite). A click runs the icon's control
// event for the active character; the knife first selects the enemy the icon is bound to.
public class CGUIInteractIcon : MonoBehaviour
{
    private const int c_APCost = 1;

    public GameObject   m_BoundToGameObject = null;
    public string       m_EventOnClicked = string.Empty;

    //-------------------------------------------------------------------
    void OnClick()
    {
        if (!CInput.NGUIButtonsEnabled() || string.IsNullOrEmpty(m_EventOnClicked) || CCharacterManager.GetActiveChar() == null)
        {
            return;
        }

        if (CCharacterManager.GetActiveCharAP() < c_APCost)
        {
            CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveChar(), CText.GetText("CHAR_NOT_ENOUGH_AP"), CGUIFlyOutText.EFlyOutTextType.WARNING, 1.0f);
            return;
        }

        CCharacter target = m_BoundToGameObject != null ? m_BoundToGameObject.GetComponent<CCharacter>() : null;
        if (target != null && target.GetCharType() == ECharType.TERRORIST && CCharacterManager.GetSelectedEnemy() != target)
        {
            CCharacterManager.SetSelectedEnemy(target);
        }

        CControls.ResetLastUserInputTime();
        CControlEvents.ProcessControlEvents(m_EventOnClicked, c_APCost, false, Vector3.zero, CCharacterManager.GetActiveCharIdx(), string.Empty);
    }
}
