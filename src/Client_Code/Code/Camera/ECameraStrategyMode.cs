/// <summary>
/// Two values telling whether the camera works in outdoor or indoor mode.
/// </summary>
public enum ECameraStrategyMode
{
	OUTDOOR,
	INDOOR
}
