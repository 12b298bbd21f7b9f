/// <summary>
/// Analytics service choices; the enum has a single member.
/// </summary>
public enum EAnalyticsService
{
    LOCALYTICS
}
