/// <summary>
/// Platform whose game services are in use, as a bridge's GetServicesName reports it.
/// </summary>
public enum EGameServicesName
{
	NONE,
	ANDROID,
	IOS,
	KINDLE,
	STEAM
}
