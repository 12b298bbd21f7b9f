/*
 * Shows up to four item icons for one character in the HUD through a single shared instance set in
 * Awake. ShowOperatorInv hides the panel and every slot, moves it under that character's HUD node
 * through SetPosition, fills image slots in order from the inventory, then turns the panel back
 * on. RefreshOperatorInv runs this for the active character.
 */
using UnityEngine;

public class CGUIHUDInvItems : MonoBehaviour
{
    #region Vars
    /// <summary>
    /// Set in Awake and cleared by ResetStaticVars; every static method works through it.
    /// </summary>
    static CGUIHUDInvItems s_Instance;
    public UISprite[]   m_ItemImages;
    public UILabel[]    m_ItemCounts;
    
    #endregion
    
    #region BuiltIn
    private void Awake()
    {
        s_Instance = this;

        HideAll();
    }
    #endregion
    
    #region Public
    static public void ResetStaticVars() 
    {
        s_Instance = null;
    }

    public static void RefreshOperatorInv()
    {
        ShowOperatorInv(CCharacterManager.GetActiveCharIdx());
    }

    public static void Show(bool enable)
    {
        if (s_Instance && s_Instance.gameObject) s_Instance.gameObject.SetActive(enable);
    }

    // Shows current operator's inventory.
    public static void ShowOperatorInv(int operatorIdx)
    {
        if(!s_Instance)return;
        
        s_Instance.gameObject.SetActive(false);
        s_Instance.HideAll();
        SetPosition(operatorIdx);

        CCharacter op = CCharacterManager.GetCharForIdx(operatorIdx);
        if (!op) return;

        int shownItems = 1;
        CCharInventory inventory = op.GetInventoryComponent();
        int total = inventory.GetTotalItemsInInv();

        // i counts filled image slots and shownItems is the inventory index, checked from 1 to 4;
        // an index with no items uses no slot. Example: with counts above zero only at indices 2
        // and 4 and total 2, those fill slots 0 and 1, then i reaches total and the loop stops.
        for (int i = 0; shownItems < 5 && i < total; ++shownItems)
        {
            int itemCount = inventory.GetItemCount(shownItems);
            if (itemCount <= 0) continue;

            string itemSpirteName = inventory.GetItemActionBitmapName(shownItems);
            s_Instance.m_ItemImages[i].enabled = true;
            s_Instance.m_ItemImages[i].spriteName = itemSpirteName;
            // The scale is multiplied after MakePixelPerfect, so the 2.2 or 2 factor applies to
            // the pixel-perfect size.
            s_Instance.m_ItemImages[i].MakePixelPerfect();

            if (CGUIHUD.LargeGUINeeded()) s_Instance.m_ItemImages[i].transform.localScale *= 2.2f;
            else s_Instance.m_ItemImages[i].transform.localScale *= 2f;

            s_Instance.m_ItemImages[i].color = new Color(0.7f, 0.7f, 0.7f, 1f);
            ++i;
        }

        //show active char one after all that
        s_Instance.gameObject.SetActive(true);
    }
    
    static void SetPosition(int operatorIdx)
    {
        int localPosY = 50;
        //move this object under the active char (in hierarchy)
        GameObject parentObj = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel HUD/Anchor BL/ActiveCharHUD/Char" + (operatorIdx + 1) + " New");
        if(!parentObj)return;
        s_Instance.gameObject.transform.parent = parentObj.transform;

        if (CGUIHUD.LargeGUINeeded())
            localPosY = 53;

        s_Instance.gameObject.transform.localPosition = new Vector3(0f,(float)localPosY,0f);
    }

    void HideAll()
    {
        // Touches four slots, so both arrays need at least four entries.
        for (int i = 0; i < 4; i++)
        {
            m_ItemImages[i].enabled = false;
            m_ItemImages[i].color = Color.clear;
            m_ItemCounts[i].enabled = false;
            m_ItemCounts[i].color = Color.clear;
        }
    }
    #endregion
}
