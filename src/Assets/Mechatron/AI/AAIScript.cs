/*
 * Base for scripted AI behaviours: a derived script stores its owner in InitScript and returns one
 * action per GetAction call. MoveTo shortens the path toward a destination to what the owner's
 * current AP allow and returns a MOVE action costing 1 or 2 AP. It also records the turn of that
 * move so a subclass can check whether the owner already moved this turn. Wait gives a 1-AP wait.
 */
using UnityEngine;

public abstract class AAIScriptedBehaviour : MonoBehaviour 
{
	protected CCharacter m_ScriptOwner;
	/// <summary>
	/// Set to the current turn only when MoveTo produces a move; a failed path leaves the previous
	/// turn in place.
	/// </summary>
	protected int m_TurnOfLastMove;

	public abstract void InitScript(CCharacter scriptOwner);
	public abstract TCharAction GetAction();


	protected TCharAction Wait()
	{
		return new TCharAction { Action = ECharActions.WAIT, APCost = 1 };
	}


	protected TCharAction MoveTo(Vector3 destination, out bool pathExists)
	{
		TCharAction result = new TCharAction();
		Vector3 destinationWaypoint;

		pathExists = GetWaypointPos(m_ScriptOwner.GetCharDataComponent().GetCurrAP(), destination, out destinationWaypoint);
		// With no path, the caller gets a default TCharAction and must choose its own fallback,
		// such as Wait.
		if(! pathExists)
			return result;

		float distance = CTools.GetPathDistance(m_ScriptOwner.transform.position, destinationWaypoint);
		float maxWalkDist = m_ScriptOwner.GetCharDataComponent().GetNearMaxWalkDist();

		m_TurnOfLastMove = CTurnManager.GetCurrentTurn();

		result.Action = ECharActions.MOVE;
		// The waypoint was already capped to the far limit when AP is 2, so any distance beyond
		// the near limit costs the second AP.
		result.APCost = (distance > maxWalkDist) ? 2 : 1;
		result.Destination = destinationWaypoint;

		return result;
	}

	
	// checks position for move towards target
	private bool GetWaypointPos(int APCount, Vector3 finalTargetPos, out Vector3 waypointPos)
	{
		waypointPos = Vector3.zero;

		float pathDistance = CTools.GetPathDistance(m_ScriptOwner.transform.position, finalTargetPos);
		// A negative path distance is treated as no path existing.
		if (pathDistance < 0)
			return false;

		float maxWalkDist = m_ScriptOwner.GetCharDataComponent().GetNearMaxWalkDist();
		// Only exactly 2 AP selects the far walk distance; every other count falls back to the
		// near one.
		if(APCount == 2)
			maxWalkDist = m_ScriptOwner.GetCharDataComponent().GetFarMaxWalkDist();
		
		// Clamps the step so a distant target yields an intermediate waypoint along the path.
		pathDistance = Mathf.Min(pathDistance, maxWalkDist);

		if (! CTools.GetPointOnPathAtDistance(m_ScriptOwner.transform.position, finalTargetPos, pathDistance, out waypointPos))
			return false;

		return true;
	}

}
