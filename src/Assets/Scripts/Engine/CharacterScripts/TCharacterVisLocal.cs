// What one character sees of another in the current turn.
public struct TCharacterVisLocal
{
    public float    CoverQuality;
    public bool     GreatCover;
    public int      LastTurnSeen;
}
