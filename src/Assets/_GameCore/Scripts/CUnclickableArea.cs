using UnityEngine;
using System.Collections.Generic;

// A level area (the bounds of the collider on this object) where the player can't send characters nor tap the level.
public class CUnclickableArea : MonoBehaviour
{
    private static List<CUnclickableArea> s_Areas = new List<CUnclickableArea>();

    //-------------------------------------------------------------------
    void Awake()
    {
        s_Areas.Add(this);
    }

    //-------------------------------------------------------------------
    void OnDestroy()
    {
        s_Areas.Remove(this);
    }

    //-------------------------------------------------------------------
    public static void ResetStaticVars()
    {
        s_Areas.Clear();
    }

    //-------------------------------------------------------------------
    public static bool IsInArea(Vector3 pos)
    {
        foreach (CUnclickableArea area in s_Areas)
        {
            if (area && area.gameObject.activeInHierarchy && area.collider && area.collider.bounds.Contains(pos))
            {
                return true;
            }
        }
        return false;
    }
}
