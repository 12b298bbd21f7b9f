using UnityEngine;

// One character action order (move, shoot, heal...) as the GUI, the AI and the scripted behaviours hand it to CCharActionManager.InitAction.
// A new one has no following action and no ability (ECharActions.NOTDEF, EAbilities.NULL: both enums' 0).
public struct TCharAction
{
    public ECharActions     Action;
    public ECharActions     FollowingAction;        // run by the same character right after this one (e.g. MOVE then HEAL)
    public EAbilities       Ability;
    public int              APCost;
    public float            ZeroAPCostProb;         // chance that the action costs no AP
    public float            FixedProbability;
    public int              Parameter;              // action specific value (grenade type index)
    public bool             Valid;
    public bool             CanInterruptCurrAction;
    public bool             FocusCameraFirst;

    public CCharacter       TargetCharacter;
    public GameObject       TargetObject;

    public Vector3          Destination;
    public float            DestinationDist;        // stop this far from the destination
    public bool             TurnAfterMove;
    public float            DestinationRotation;    // angle to turn to after the move
    public CCoverEnvelope   DestCoverEnv;
    public int              DestCoverEnvPos;

    public string           ItemToRemoveFromInv;    // inventory item used up by the action
}
