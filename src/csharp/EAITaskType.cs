// the value is the task's priority (CAITask): a higher one is done first; CCharAI clears
// the shooting (3) and explosion (4) source data after a task of higher priority
public enum EAITaskType
{
    OVERWATCH                = 0,
    SCRIPTED                 = 1,
    MOVE_TO_ENEMY            = 2,
    MOVE_TO_SHOOTING_SOURCE  = 3,
    MOVE_TO_EXPLOSION_SOURCE = 4,
    GET_INTO_COVER           = 5,
    ATTACK_ENEMY             = 6,
    THROW_GRENADE            = 7,
    RELOAD                   = 8,
    HEAL                     = 9
}
