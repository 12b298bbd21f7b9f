// values index CMusic.m_LastTracks (COUNT entries) and order priority: a style does not
// replace one of a higher or equal value unless forced (SwitchToActionStyle forces over AMBIENT)
public enum EMusicStyle
{
	NONE    = 0,
	ACTION  = 1,
	AMBIENT = 2,
	COUNT   = 3
}
