/// <summary>
/// Three preset camera positions; CPP_MAX_DIST is zero, the default.
/// </summary>
public enum ECamPredefPosition
{
    CPP_MAX_DIST,
    CPP_BEHIND_CHAR,
    CPP_THROUGH_EYES
}
