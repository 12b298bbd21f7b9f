using UnityEngine;

/// <summary>
/// Pairs one task with one candidate character; several pairs may share the same task, and the
/// first pair to be assigned claims it.
/// </summary>
public class CAIPossibleAssignment
{
    private CAITask m_Task;
    private CCharacter m_PossibleTaskDoer;
    
    public CAIPossibleAssignment(CAITask task, CCharacter doer)
    {
        m_Task = task;
        m_PossibleTaskDoer = doer;
    }
    
    // returns null, if task has already been assigned by other possible assignment
    // returns char if task can be assigned
    public CCharacter Assign()
    {
        // A later pair for a task that already reports assigned backs off without touching its
        // character.
        if(m_Task.IsAssigned() == true)
        {
            return null;
        }
        m_PossibleTaskDoer.GetAIComponent().AssignAIAssignment(this);
        
        return m_PossibleTaskDoer;
    }
    
    // Returns the score of a task pair, which defines how fit
    // the character is to do the given task.
    // Higher number means befitting, lower number - unbefitting.
    public float ComputeScore()
    {
        // The modifier is stored on the shared task, so it must be recomputed right before it is
        // read. Scoring another character overwrites it.
        m_Task.ComputePriorityModifier(m_PossibleTaskDoer);
        return m_Task.GetPriority() + m_Task.GetPriorityModifier();
    }
    
    // Accessor functions
    public CAITask GetTask()
    {
        return m_Task;
    }
    
    public CCharacter GetPossibleTaskDoer()
    {
        return m_PossibleTaskDoer;
    }
}
