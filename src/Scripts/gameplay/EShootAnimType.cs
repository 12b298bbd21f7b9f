// the 8 shot types index CCharAnimation.m_ShootingAnimations[8]
public enum EShootAnimType
{
    NormalStand           = 0,
    NormalDuck            = 1,
    OverObstacleLeft      = 2,
    OverObstacleRight     = 3,
    AroundCornerLeft      = 4,
    AroundCornerRight     = 5,
    AroundCornerLeftDuck  = 6,
    AroundCornerRightDuck = 7,
    /// <summary>
    /// UNKNOWN equals 8, one past the last index, so it cannot index the animations.
    /// </summary>
    UNKNOWN               = 8
}
