/*
 * Spawns, animates and removes walk-destination markers, holding at most one per character index
 * in a static array of four slots. Create instantiates the prefab, places it, calls Init to record
 * the spawn position and lifetime, stores the index and tints the material with the active
 * operator's color at 0.3 alpha. Each marker's Update spins and bobs it only while its index is
 * the active character, and counts its lifetime down, calling Remove on its own slot once it
 * expires. Remove destroys whatever marker a slot holds and clears it.
 */
using UnityEngine;

public class CCharDestinationObject : MonoBehaviour
{
    /// <summary>
    /// Slot per character index, so valid indices are 0 to 3; any other index throws in Create and
    /// Remove.
    /// </summary>
    private static GameObject[]  s_CreatedObjects = new GameObject[4];

    private float                m_DestroyCountDown      = 0.0f;
    private Transform            m_Transform;
    private Vector3              m_InitPos;
    /// <summary>
    /// Stays -1 until Create assigns it, so a marker not made through Create never matches an
    /// active index and never expires through Remove.
    /// </summary>
    private int                  m_Idx                   = -1;

    void Awake()
    {
        m_Transform = transform;
    }

    public void Init(float duration)
    {
        m_InitPos = m_Transform.position;
        // A duration of zero or less never starts the countdown, leaving the marker until Remove
        // is called for its index.
        m_DestroyCountDown = duration;
    }

    private void Update()
    {
        // align only with selected char
        if (CCharacterManager.GetActiveCharIdx() == m_Idx)
        {
            m_Transform.Rotate(Vector3.up * (Time.deltaTime * 50f));
            
            // Height is the spawn y plus 0.5 plus 0.05 times sin(2t), so the marker bobs between
            // 0.45 and 0.55 above where it was placed; x and z are kept.
            m_Transform.position = new Vector3(m_Transform.position.x, ((m_InitPos.y + 0.5f) + Mathf.Sin(Time.time * 2.0f) * 0.05f), m_Transform.position.z);
        } // end if

        // dec timer
        if (m_DestroyCountDown > 0.0f)
        {
            m_DestroyCountDown -= Time.deltaTime;

            // remove if "expired"
            if (m_DestroyCountDown <= 0.0f)
            {
                Remove(m_Idx);
            } // end if
        } // end if
    } // end method

    public static void Remove(int char_idx)
    {
        // remove destination marker
        if (s_CreatedObjects[char_idx])
        {
            Destroy(s_CreatedObjects[char_idx]);
            s_CreatedObjects[char_idx] = null;
        } // end if
    } // end method

    public static GameObject Create(int char_idx, Vector3 position, float duration)
    {
        // create prefab
        s_CreatedObjects[char_idx] = Instantiate(Resources.Load("Prefabs/Characters/WalkDestObj")) as GameObject;

        // set position
        s_CreatedObjects[char_idx].transform.position = position;

        // start up properly
        CCharDestinationObject charDestObj = s_CreatedObjects[char_idx].GetComponent<CCharDestinationObject>();
        charDestObj.Init(duration);
        charDestObj.m_Idx = char_idx;

        Color pool_color = CCharacterManager.GetOperatorColor(CCharacterManager.GetActiveCharIdx());
        pool_color.a = 0.3f;
        s_CreatedObjects[char_idx].renderer.material.SetColor("_Emission", pool_color);
        s_CreatedObjects[char_idx].renderer.material.SetColor("_Color", pool_color);
        s_CreatedObjects[char_idx].renderer.material.SetColor("_SpecColor", pool_color);


        return s_CreatedObjects[char_idx];
    } // end create
}
