using UnityEngine;
using System.Collections.Generic;

// What one side knows about a character of the other side: when and where it was last seen and by whom.
public struct TCharacterVisGlobal
{
    public int              LastTurnSeen;
    public Vector3          LastKnownPosition;
    public List<CCharacter> SeenByEnemies;
}
