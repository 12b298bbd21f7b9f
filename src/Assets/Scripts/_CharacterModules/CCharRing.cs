/*
 * Shows a selection ring under a character and, for operators, an action-point ring attached to
 * it. Refresh chooses the ring type from the character's visibility, state, turn state and
 * selection. When the type changes or recreate is set, it destroys the old ring and instantiates a
 * new one, then Init places it and RefreshAPRing adds a one- or two-point AP ring. The component
 * starts disabled, so LateUpdate runs only after RefreshAPRing or EnableHeightAdjust enables it.
 * Placement follows either the character root or, through a per-frame coroutine, the spine; the
 * forced spine flag blocks switching back to the root.
 */
using UnityEngine;
using System.Collections;

public class CCharRing : MonoBehaviour
{
    public enum ECharRingType
    {
        NONE = 0,
        BASIC_PASIVE = 1,
        BASIC_ACTIVE,
        OPERATOR_ACTIVE,
        OPERATOR_UNDER_FIRE,
        ENEMY_ACTIVE
    };

    /// <summary>
    /// Both start at the enum's default value 0, which is NONE.
    /// </summary>
    private ECharRingType   m_CurrentRingType = new ECharRingType();
    private ECharRingType   m_ForcedRingType = new ECharRingType();
    private Transform       m_ParentCharTransform;
    private Transform       m_ParentCharSpineTransform;
    private Transform       m_RingTransform;
    private Transform       m_CameraTransform;
    private GameObject      m_RingGO;
    private GameObject      m_APRingGO;
    private Transform       m_APRingTransform;
    
    private CCharacter      m_Character;
	private bool			m_ForceSpineLink;


    void Awake()
    {
        m_Character = gameObject.GetComponent<CCharacter>();

        // Disabled so LateUpdate does nothing until RefreshAPRing or EnableHeightAdjust turns the
        // component on.
        enabled = false;
    }
    
    /// <summary>
    /// Refresh passes true, so the ring is parented to the root. If spine link is forced,
    /// EnableSpineLink(false) returns early and any running SpineLinkLoop positions the new ring,
    /// since it reads m_RingTransform each frame.
    /// </summary>
    private void Init(bool useBasicLink)
    {
        if (!m_RingGO)
            return;

        CPS3ShaderSwitch.SwitchRendererShader(m_RingGO);

        m_RingGO.tag = "CharRing";
        m_ParentCharTransform = gameObject.transform;
        m_RingTransform = m_RingGO.transform;
        m_CameraTransform = CCameraManager.GetStrategyCamera().GetCameraComponent().transform;
        m_ParentCharSpineTransform = gameObject.transform.Find("Hips/Spine");

        EnableSpineLink(!useBasicLink);
        AdjustRingHeight();
    }

    void LateUpdate()
    {
        ECharStates currState = m_Character.GetCharState();

        if (m_RingGO)
        {
            // Ground height is sampled again only while walking toward a destination or a kill
            // target.
            if (currState == ECharStates.MOVING_TO_DEST || currState == ECharStates.MOVING_TO_KILL)
            {
                AdjustRingHeight();
            }
        }

        if (m_APRingGO)
        {
            // Keeps only the camera's yaw, so the AP ring turns with the view but stays flat.
            m_APRingTransform.rotation = Quaternion.Euler(0, m_CameraTransform.rotation.eulerAngles.y, 0);
        }
    }


    public void EnableSpineLink(bool enable)
    {
		// A forced link ignores requests to unlink, but a request to link still restarts the loop.
		if(!enable && m_ForceSpineLink)
			return;
		
		// This also cancels a pending DisableComponentDelayed, not just an old spine loop.
		StopAllCoroutines();
        if (enable)
        {
            StartCoroutine(SpineLinkLoop());
        }
        else
        {
            if (!m_RingTransform)
                return;

            m_RingTransform.parent = m_ParentCharTransform;
            m_RingTransform.localPosition = new Vector3(0, 0.08f, 0);
        }

    }

    IEnumerator SpineLinkLoop()
    {
        while (true)
        {
            if (!m_RingTransform)
                yield break;

            // Horizontal position comes from the spine and height from the root plus 0.05.
            // AdjustRingHeight then replaces that height with the ground hit if its raycast finds
            // one.
            m_RingTransform.position = new Vector3(m_ParentCharSpineTransform.position.x, m_ParentCharTransform.position.y + 0.05f, m_ParentCharSpineTransform.position.z);
            AdjustRingHeight();
            // Yields once per frame; the loop ends only when the ring is gone or coroutines are
            // stopped.
            yield return 0;
        }
    }

    /// <summary>
    /// The forced type lasts for one Refresh, which clears it after use. An invisible, dead or
    /// sleeping character still gets NONE.
    /// </summary>
    public void ForceRingType(ECharRingType type)
    {
        m_ForcedRingType = type;
        Refresh();
    }

    /// <summary>
    /// m_CurrentRingType is left as it was, so a later Refresh that picks the same type keeps
    /// showing no ring unless recreate is true.
    /// </summary>
    public void Remove()
    {
        if (m_APRingGO)
            Destroy(m_APRingGO);

        if (m_RingGO)
            Destroy(m_RingGO);

        m_RingGO = null;
        m_APRingGO = null;
    }

    public void Refresh(bool resetForcedRingType = false, bool recreate = false)
    {
        if (resetForcedRingType)
        {
            m_ForcedRingType = ECharRingType.NONE;
        }
    
        ECharRingType newRingType = m_CurrentRingType;
        // Priority: invisible, dead or sleeping, then a forced type, then the active operator,
        // then operators by remaining AP, then the selected enemy, else passive. Example: a
        // non-active operator with 2 AP, not incapacitated, while the turn state is not
        // ENM_ACTION_UNDERWAY, gets BASIC_ACTIVE. OPERATOR_UNDER_FIRE is reached only through
        // ForceRingType.
        if (m_Character.GetCurrenCharVisMode() == ECharVisualMode.INVISIBLE || m_Character.GetCurrState() == ECharStates.DEAD || m_Character.GetCurrState() == ECharStates.SLEEPING)  //If is a fog of war enemy then no ring
        {
            newRingType = ECharRingType.NONE;
        }
        else if (m_ForcedRingType != ECharRingType.NONE)
        {
            newRingType = m_ForcedRingType;
        }
        else if (CCharacterManager.GetActiveCharGO() == this.gameObject && m_Character.GetCurrState() != ECharStates.INCAPACITATED && CTurnManager.GetCurrState() != ETurnState.ENM_ACTION_UNDERWAY)
        {
            newRingType = ECharRingType.OPERATOR_ACTIVE;
        }
        else if (m_Character.GetCharType() == ECharType.OPERATOR)
        {
            if (m_Character.GetCharDataComponent().GetCurrAP() > 0 && m_Character.GetCurrState() != ECharStates.INCAPACITATED && CTurnManager.GetCurrState() != ETurnState.ENM_ACTION_UNDERWAY)
            {
                newRingType = ECharRingType.BASIC_ACTIVE;
            }
            else
            {
                newRingType = ECharRingType.BASIC_PASIVE;
            }
        }
        else if (CCharacterManager.GetSelectedEnemy() == m_Character)
        {
            newRingType = ECharRingType.ENEMY_ACTIVE;
        }
        else
        {
            newRingType = ECharRingType.BASIC_PASIVE;
        }

        m_ForcedRingType = ECharRingType.NONE;

        // Same type and no recreate: keep the ring and only sync the AP ring, if one exists.
        if (m_CurrentRingType == newRingType && !recreate)
        {
            if (m_APRingGO)
                RefreshAPRing();

            return;
        }

        if(m_RingGO)
        {
            Destroy(m_RingGO);
            if (m_APRingGO)
                Destroy(m_APRingGO);

            m_RingGO = null;
            m_APRingGO = null;
        }

		m_RingGO = null;
        m_CurrentRingType = newRingType;
        // NONE has no case, so m_RingGO stays null, no ring shows, and RefreshAPRing returns at
        // once.
        switch(newRingType)
        {
            case ECharRingType.BASIC_ACTIVE:
                m_RingGO = Instantiate(Resources.Load("Prefabs/Particles/Select_char_Grey")) as GameObject;;
                break;
                
            case ECharRingType.BASIC_PASIVE:
                m_RingGO = Instantiate(Resources.Load("Prefabs/VisualEffects/SelectionRingUnseOperator")) as GameObject;
                break;
                
            case ECharRingType.ENEMY_ACTIVE:
                m_RingGO = Instantiate(Resources.Load("Prefabs/Particles/Select_char_Red")) as GameObject;;
                break;
                
            case ECharRingType.OPERATOR_ACTIVE:
                m_RingGO = Instantiate(Resources.Load("Prefabs/Particles/Select_char_Green")) as GameObject;;
                break;
       
            case ECharRingType.OPERATOR_UNDER_FIRE:
                m_RingGO = Instantiate(Resources.Load("Prefabs/Particles/Select_char_Yellow")) as GameObject;;
                break;
        }
        
        if(m_RingGO)
        {
            Init(true);
        }

        // Only operators get an AP ring.
        if (m_Character.GetCharType() == ECharType.OPERATOR)
            RefreshAPRing();
    }

	public void RefreshAPRing()
	{
		if(m_RingGO == null)
			return;
			
		int characterAP = gameObject.GetComponent<CCharData>().GetCurrAP();
		if(m_APRingGO)
		{
			// The object name records which AP count the ring shows, so an unchanged count of 1 or
			// 2 keeps the existing ring.
			if((characterAP == 1 && m_APRingGO.name == "APRing1") || (characterAP == 2 && m_APRingGO.name == "APRing2"))
				return;
			
			Destroy(m_APRingGO);
		}

        // With no AP, or when incapacitated or sleeping, the old AP ring is destroyed and nothing
        // replaces it.
        if (characterAP == 0 || m_Character.GetCurrState() == ECharStates.INCAPACITATED || m_Character.GetCurrState() == ECharStates.SLEEPING)
            return;

		// Any count other than 1 uses the two-point prefab.
		if(characterAP == 1)
		{
            m_APRingGO = Instantiate(Resources.Load("Prefabs/VisualEffects/AP1_green")) as GameObject;
            m_APRingGO.name = "APRing1";
        }
		else
		{
            m_APRingGO = Instantiate(Resources.Load("Prefabs/VisualEffects/AP2_green")) as GameObject;
            m_APRingGO.name = "APRing2";
        }

        CPS3ShaderSwitch.SwitchRendererShader(m_APRingGO);

		// Parented to the ring so it follows its position, while LateUpdate sets its rotation.
		m_APRingGO.transform.parent = m_RingGO.transform;
		m_APRingGO.transform.localPosition = Vector3.zero;
		
		m_APRingTransform = m_APRingGO.transform;

        // Enables LateUpdate so the AP ring keeps facing the camera.
        enabled = true;
	}

	/// <summary>
	/// Casts down from 0.5 above the root for up to 2 units against the cover-generator layer,
	/// finding ground from 0.5 above to 1.5 below the root. Example: root at y=3 and a hit at y=2.8
	/// put the ring at 2.85. With no hit the ring keeps its position.
	/// </summary>
	public void AdjustRingHeight()
	{
		RaycastHit hitInfo = new RaycastHit();
        uint layers = CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_COVER_GENERATOR);
		
		bool success = CTools.Raycast(m_ParentCharTransform.position + Vector3.up*0.5f, Vector3.down, out hitInfo, 2.0f, layers);
		if(success)
		{
			m_RingTransform.position = hitInfo.point + Vector3.up*0.05f;
		}
	}

    /// <summary>
    /// Ignored while spine link is forced, and StopAllCoroutines here also ends the spine loop.
    /// </summary>
    public void EnableHeightAdjust(bool enable)
	{
		if(m_ForceSpineLink)
			return;
		
        StopAllCoroutines();
        if (enable)
        {
            enabled = true;
        }
        else
        {
            // Disabling waits 0.5 s and is skipped if an AP ring exists, because LateUpdate still
            // orients it.
            StartCoroutine(DisableComponentDelayed(0.5f));
        }
    }

    IEnumerator DisableComponentDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);

		if(!m_APRingGO)
			enabled = false;

    }

	/// <summary>
	/// Only sets the flag, which takes effect on the next EnableSpineLink or EnableHeightAdjust
	/// call.
	/// </summary>
	public void ForceSpineLink(bool force)
	{
		m_ForceSpineLink = force;
	}
}
