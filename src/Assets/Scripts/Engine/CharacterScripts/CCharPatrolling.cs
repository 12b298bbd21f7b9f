/*
 * Picks patrol destinations for a character from an inspector-assigned waypoint array and draws
 * those waypoints in the editor. GetPatrolDestination uses the patrol mode to choose between a
 * random spot that differs from the last one and the next spot along the path, which either wraps
 * or reverses at the array ends. Both pickers store the chosen spot, which GetSpotRotation reads,
 * so a destination must be picked first.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CCharPatrolling : MonoBehaviour
{
  public ECharPatrolMode m_PatrolMode;
  public ECharPatrolModeLoopType m_CharPatrolPathLoopMode;

  public CCharWalkSpot[] m_WalkWaypoints; // spots used as path to patrol for specific actors
  private CCharWalkSpot m_CurrWalkSpot; // currently used random spot

  private bool m_CurrPathPatrolDirIsForward = true; // TRUE when patrolling forwards in array of waypoints
  /// <summary>
  /// Starts at -1 so the first forward step lands on index 0.
  /// </summary>
  private int m_CurrPathSpotIdx = -1;

  void OnDrawGizmosSelected()
  {
    for ( int i=0; i<m_WalkWaypoints.Length; ++i )
    {
      if ( m_WalkWaypoints[i] != null )
      {
        // render walk waypoint and indicator
        Gizmos.color = new Color ( 0.0f, 1.0f, 0.0f, 0.5f );
        Gizmos.DrawSphere ( m_WalkWaypoints[i].transform.position, 0.25f );
        Gizmos.DrawLine ( m_WalkWaypoints[i].transform.position,
                          m_WalkWaypoints[i].transform.position + new Vector3(0.0f, 2.0f, 0.0f) );

        // render positive Z as view direction
        Gizmos.color = new Color ( 1.0f, 1.0f, 0.0f, 0.8f );
        Gizmos.DrawSphere ( m_WalkWaypoints[i].transform.position + Vector3.up * 2.0f, 0.15f );
        Gizmos.color = Color.magenta;
        // The magenta ray shows the waypoint's forward (facing) direction.
        Gizmos.DrawRay ( m_WalkWaypoints[i].transform.position + Vector3.up * 2.0f, m_WalkWaypoints[i].transform.forward * 0.5f );
      }
    }
  }

  /// <summary>
  /// Clearing the spot lets the next random pick choose any waypoint again.
  /// </summary>
  public void ResetCurrWalkSpot()
  {
    m_CurrWalkSpot = null;
  }

  public bool IsAnyWalkSpot()
  {
    return (m_WalkWaypoints.Length > 0) ? true : false;
  }

  public Vector3 GetPatrolDestination()
  {
    // Stays zero for any patrol mode not handled below.
    Vector3 patrolDestination = Vector3.zero;
    switch ( m_PatrolMode )
    {
      case ECharPatrolMode.PATROL_PATH:
        patrolDestination = GetNextPatrolPathSpot ().transform.position;
        break;

      case ECharPatrolMode.PATROL_RANDOM_SPOTS:
        patrolDestination = GetRandomMovementSpot ().transform.position;
        break;
    }

    return patrolDestination;
  }

  public CCharWalkSpot GetRandomMovementSpot()
  {
    int newWalkChoice = 0;
    // Tries up to 1000 random draws; returns null only if every draw hit the current spot, e.g. a
    // single-waypoint array after its first pick.
    for ( int i=0; i<1000; ++i )
    {
      newWalkChoice = Random.Range ( 0, m_WalkWaypoints.Length );
      CCharWalkSpot charWalkSpot = m_WalkWaypoints[newWalkChoice];

      if ( charWalkSpot != m_CurrWalkSpot )
      {
        m_CurrWalkSpot = charWalkSpot;
        return charWalkSpot;
      }
    }

    return null;
  }

  public CCharWalkSpot GetNextPatrolPathSpot()
  {
    if ( m_CurrPathPatrolDirIsForward )
    {
      ++m_CurrPathSpotIdx;
    }
    else
    {
      --m_CurrPathSpotIdx;
    } // else

    // With 3 waypoints, THERE_AND_BACK yields 0,1,2,1,0,1 and LOOP yields 0,1,2,0.
    if ( m_CharPatrolPathLoopMode == ECharPatrolModeLoopType.THERE_AND_BACK )
    {
      if ( ( m_CurrPathSpotIdx == ( m_WalkWaypoints.Length - 1 ) && m_CurrPathPatrolDirIsForward ) ||  
           ( m_CurrPathSpotIdx == ( 0 ) && !m_CurrPathPatrolDirIsForward ) )
      {
        m_CurrPathPatrolDirIsForward = !m_CurrPathPatrolDirIsForward;
      }
    }
    else if ( m_CharPatrolPathLoopMode == ECharPatrolModeLoopType.LOOP )
    {
      if ( m_CurrPathSpotIdx == m_WalkWaypoints.Length )
      {
        m_CurrPathSpotIdx = 0;
      }
    }

    m_CurrWalkSpot = m_WalkWaypoints[m_CurrPathSpotIdx];
    return m_WalkWaypoints[m_CurrPathSpotIdx];
  }

  public float GetSpotRotation()
  {
    return m_CurrWalkSpot.GetSpotRotation ();
  }
}
