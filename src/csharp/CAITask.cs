/*
 * Represents one AI job of a given type aimed at a target character. Its base priority is the task
 * type's numeric enum value, and it also holds a per-doer modifier. A scorer calls
 * ComputePriorityModifier for one candidate doer and then reads GetPriority plus
 * GetPriorityModifier. The modifier is a single field, so each call overwrites the value left by
 * the previous candidate. Assign only sets a one-way flag that IsAssigned reports.
 */
using UnityEngine;

public class CAITask
{
    private EAITaskType m_TaskType;
    private bool m_Assigned; // is this task already assigned
    private float m_Priority; // how important the task is in current game state
    private float m_PriorityModifier; // help to pick the closer character for the job
    private CCharacter m_CharacterTarget;
    
    public CAITask(EAITaskType taskType, CCharacter target)
    {
        m_TaskType = taskType;
        m_CharacterTarget = target;
        // The enum's integer value doubles as the base priority, so renumbering or reordering
        // EAITaskType changes how tasks rank against each other.
        m_Priority = (float)m_TaskType;
    }
    
    // Actions
    public void Assign(CCharacter doer)
    {
        // Once set, the flag stays true; repeated calls return here and leave the task unchanged.
        if(m_Assigned)
        {
            // Task is already assigned, sorry!
            return;
        }
        
        m_Assigned = true;
    }
    
    public bool IsAssigned()
    {
        return m_Assigned;
    }
    
    // Accessor functions
    public EAITaskType GetTaskType()
    {
        return m_TaskType;
    }
    
    public CCharacter GetCharacterTarget()
    {
        return m_CharacterTarget;
    }
    
    public float GetPriority()
    {
        return m_Priority;
    }
    
    public float GetPriorityModifier()
    {
        return m_PriorityModifier;
    }
    
    public void ComputePriorityModifier(CCharacter doer)
    {
        // Reset first so that GET_INTO_COVER, and any type not listed in the switch, scores with
        // modifier 0 instead of keeping the previous doer's value.
        m_PriorityModifier = 0.0f;
        
        switch(m_TaskType)
        {
            case EAITaskType.ATTACK_ENEMY:
                m_PriorityModifier = doer.GetAIComponent().ComputeAttackPriorityModifier(m_CharacterTarget);
                break;
            case EAITaskType.MOVE_TO_ENEMY:
                m_PriorityModifier = doer.GetAIComponent().ComputeMovePriorityModifier(m_CharacterTarget);
                break;
            case EAITaskType.GET_INTO_COVER:
                break;
            case EAITaskType.THROW_GRENADE:
                m_PriorityModifier = doer.GetAIComponent().ComputeThrowGrenadePriorityModifier(m_CharacterTarget);
                break;
        }
    }
}
