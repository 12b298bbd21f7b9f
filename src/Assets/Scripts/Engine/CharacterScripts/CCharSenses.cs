using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using System.Collections.Generic;

public class CCharSenses
{
  public const float m_FOVSpotAngle = 105.0f;
  public const float c_PotentialHeadPosDuck = 1.0f;
  public const float c_PotentialHeadPosStand = 1.5f;
  public const float c_PotentialChestPos = 0.7f;

  private static bool s_EnemyDetectionActive = false;

  private const float c_MinDistanceBetweenCoverAndEnemy = 3.0f; // distance not try to go in cover against player
  private const float c_ValidSafeObstacleCosA = 0.5f; // valid cosine angle against shooting dir for safe cover
  private const float c_MaxShootDispAngle = 2.0f; // degree (half angle; full amplitude is angle*2)

  private float m_MaxSpotDistSqr = 20.0f * 20.0f;
  private float m_MaxSpotPatrolDistSqr = 10.0f * 10.0f;
  private int m_PrevVisEnemiesCount = 0;

  // per character
  private CCharacter m_Character;
  private CCharData m_CharacterData;
  private CCharMovement m_CharacterMovement;
  private CCharAI m_CharacterAI;
  private FOWRevealer m_FOWRevealer;

  private CCharacterVisDictionaryLocal m_AwareOf = new CCharacterVisDictionaryLocal(); // characters enemies to this one
  private CCharacterVisDictionaryLocal m_Companions = new CCharacterVisDictionaryLocal(); // friendly companions to this one

  //-----------------------------------------------------
  // Constructor

  public CCharSenses(CCharacter character)
  {
    m_Character = character;
    m_CharacterData = character.GetCharDataComponent ();
    m_CharacterMovement = character.GetMovementComponent ();
    m_CharacterAI = character.GetAIComponent ();

    Transform revealerTransform = character.transform.FindChild ( "FOW Revealer" );
    if ( revealerTransform )
    {
      m_FOWRevealer = revealerTransform.GetComponent<FOWRevealer> ();
    } // if
  }

  public static bool EnemyDetectionActive() 
  { 
    return s_EnemyDetectionActive;
  }

  public static void SetEnemyDetectionActive(bool active)
  {
    s_EnemyDetectionActive = active;
  }

  public int GetEnemyCompanionsCountInDistance ( CCharacter enemyTarget, float minDist, float maxDist )
  {
    List<CCharacter> list = null;
    switch ( enemyTarget.GetCharType() )
    {
      case ECharType.OPERATOR:
        list = CCharacterManager.GetOperatorsList();
        break;

      case ECharType.TERRORIST:
        list = CCharacterManager.GetTerroristsList();
        break;
    }

    int count = 0;
    foreach ( CCharacter pChar in list )
    {
      if ( pChar == enemyTarget )
        continue;

      if ( pChar.GetCharState() == ECharStates.DEAD )
        continue;

      if ( pChar.GetCharState() == ECharStates.SLEEPING )
        continue;

      if ( pChar.GetCharState() == ECharStates.INCAPACITATED )
        continue;

      float dist = Vector3.Distance ( enemyTarget.transform.position, pChar.transform.position );
      if ( dist >= minDist && dist < maxDist )
      {
        ++count;
      }
    } // foreach

    return count;
  }

  public bool CheckOpponentHeadVisibility ( 
    CCharacter opponent )
  {
    float srcHeadOffset = c_PotentialHeadPosStand;
    Vector3 headSrcPosition = m_Character.transform.position + ( srcHeadOffset * Vector3.up ) + m_CharacterMovement.GetHeadPeekOffset ( true );

    Vector3 headDestPosition =
      opponent.transform.position + c_PotentialHeadPosStand * Vector3.up +
      opponent.GetMovementComponent().GetHeadPeekOffset ( true );

    Vector3 delta = headDestPosition - headSrcPosition;
    float magnSqrt = Mathf.Sqrt ( delta.sqrMagnitude );

    float eps = 0.2f;
    if ( magnSqrt - eps <= 0.0f )
    {
      return true; // no obstacles
    }

    Ray headRay = new Ray ( headSrcPosition, delta );
    return ( !CTools.Raycast ( headRay, magnSqrt - eps, 2u ) );
  }

  public bool CheckOpponentChestVisibility (
    CCharacter opponent )
  {
    float srcHeadOffset = m_CharacterMovement.IsStanding () ? c_PotentialHeadPosStand : c_PotentialHeadPosDuck;
    Vector3 headSrcPosition = m_Character.transform.position + ( srcHeadOffset * Vector3.up ) + m_CharacterMovement.GetHeadPeekOffset ( true );

    Vector3 destPosition = opponent.GetBodyTargetPosition(ECharBodyTargetTypes.CHEST);
    Vector3 delta = destPosition - headSrcPosition;
    float magnSqrt = Mathf.Sqrt ( delta.sqrMagnitude );

    if ( !m_Character.IsAwareOfEnemy () )
    {
      magnSqrt = Mathf.Min ( magnSqrt, 5.0f );
    }

    float eps = 0.2f;
    if ( magnSqrt - eps <= 0.0f )
    {
      return true; // no obstacles
    }

    Ray headRay = new Ray ( headSrcPosition, delta );
    return ( !CTools.Raycast ( headRay, magnSqrt - eps, 2u ) );
  }

  public void UpdateAwareOf ( bool force_refresh = false )
  {
    if ( m_Character.GetCurrState () == ECharStates.SLEEPING )
      return;

    // this could happen due to deserialization
    if ( !CLevelInit.IsLevelReadyToRun() )
      return;

    ECharType enemy_mask = m_Character.GetCharDataComponent().GetEnemyCharType();
    CCharacterManager.GetVisibilityOfCharacter ( m_Character, enemy_mask, out m_AwareOf );
    CCharacterManager.GetVisibilityOfCharacter ( m_Character, m_Character.GetCharType(), out m_Companions );

    int visible_enemies_count = CCharacterManager.GetVisibleEnemiesCountGlobaly ( m_Character );
    if ( visible_enemies_count > 0 && !m_CharacterAI.IsAwareOfEnemy () )
    {
      m_CharacterAI.SetAwareOfEnemy ( true, enemy_mask != ECharType.OPERATOR, false );
    }

    if ( CCharacterManager.GetActiveCharGO () == m_CharacterAI.gameObject )
    {
      if ( visible_enemies_count != m_PrevVisEnemiesCount || force_refresh )
      {
        CGUIEnemyButton.RefreshVisibleEnemiesInfo();
      }

      CCharacterManager.UpdateTerroristsGfxVisibility ( m_Character );
    }

    m_PrevVisEnemiesCount = visible_enemies_count;
  }

  public CCharacterVisDictionaryLocal GetCompanions()
  {
    return m_Companions;
  }

  public int GetEnemySeenCount()
  {
    return m_AwareOf.Count;
  }

  public bool CanSeeEnemy ( CCharacter character )
  {
    return m_AwareOf.ContainsKey ( character );
  }

  public CCharacter GetNearestEnemy ()
  {
    CCharacter minDistChar = null;
    float minDist = float.MaxValue;

    foreach ( KeyValuePair<CCharacter, TCharacterVisLocal> pair in m_AwareOf )
    {
      float sqrDist = ( m_Character.transform.position - pair.Key.transform.position ).sqrMagnitude;
      if ( sqrDist < minDist )
      {
        minDistChar = pair.Key;
        minDist = sqrDist;
      }
    }

    return minDistChar;
  }

  public float GetCoverQualityForTarget ( CCharacter target )
  {
    TCharacterVisLocal val;
    bool isInAwareOf = m_AwareOf.TryGetValue ( target, out val );

    if ( !isInAwareOf )
    {
      // target coulnd't see us
      if ( CheckOpponentHeadVisibility ( target ) )
      {
        bool chestVisible = CheckOpponentChestVisibility ( target );
        return ( chestVisible ? 0.0f : 0.5f );
      }
      else
      {
        return 1.0f;
      }
    }

    return val.CoverQuality;
  }

  public bool HasTargetGreatCover ( CCharacter target )
  {
    TCharacterVisLocal val;
    bool isInAwareOf = m_AwareOf.TryGetValue ( target, out val );

    if ( !isInAwareOf )
    {
      Vector3 delta = target.transform.position - m_Character.transform.position;
      delta.y = 0.0f;

      return target.GetMovementComponent().CheckGreatCover ( delta );
    }

    return val.GreatCover;
  }

  public void SetMaxSpotDist ( float dist )
  {
    m_MaxSpotDistSqr = dist * dist;
    m_MaxSpotPatrolDistSqr = dist * dist / 4;

    if ( m_FOWRevealer )
    {
      m_FOWRevealer.range = new Vector2(2.0f, dist + 2.0f);
    } // if
  }

  public float GetMaxSpotDistSqr()
  {
    if ( m_Character.GetCharType () == ECharType.OPERATOR || m_Character.IsAwareOfEnemy () )
    {
      return m_MaxSpotDistSqr;
    }
    else
    {
      return m_MaxSpotPatrolDistSqr;
    }
  }

  public float GetFOVSpotAngle()
  {
    return m_FOVSpotAngle;
  }

  public CCoverEnvelope GetCoverForShooting ( CCharacter enemyAgainst, ECoverSearchDisposition disposition, 
                                              out Vector3 standPosition )
  {
    standPosition = Vector3.zero;

    // NOTE: disable movement for agent in our data if no action points available
    if ( m_CharacterData.GetCurrAP () == 0 )
      return null;

    bool doesSpecSpotExists = ( m_CharacterAI.m_AIBehaviourSpecialType == EAIBehaviourSpecialType.DEFEND);

    Vector3 enemyPos = enemyAgainst.transform.position;
    Vector3 charPos = m_Character.transform.position;

    Vector3 vecLookEnemyXZ = ( enemyPos - charPos );
    vecLookEnemyXZ.y = 0.0f;
    float distToEnemy = Mathf.Sqrt ( vecLookEnemyXZ.sqrMagnitude );

    CSpecialBehaviourTarget spec = null;
    if ( doesSpecSpotExists )
    {
      spec = m_CharacterAI.m_SpecialBehaviourDestination;
    }

    float maxWalkDist = m_CharacterData.GetNearMaxWalkDist ();
    CCoverEnvelope bestEnvelope = null;
    CCoverEnvelope bestEnvelope2 = null; // when no better cover can be found
    float minDist = float.MaxValue;
    float minDist2 = float.MaxValue;

    Vector3 bestEnvelope2Pos = Vector3.zero;

    CPhysicalLayers.EPhysicalLayers layer = CPhysicalLayers.EPhysicalLayers.PL_COVER_ENVELOPE;

    Collider[] colliders = CTools.OverlapSphere(charPos, maxWalkDist, CPhysicalLayers.LayerToUInt(layer));
    for ( int i=0; i<colliders.Length; ++i )
    {
      CCoverEnvelope env = colliders[i].gameObject.transform.parent.GetComponent<CCoverEnvelope>();

      // invalid type
      if ( env.GetEnvelopeType() == ECoverEnvelopeType.CET_MIDDLE_STAND )
        continue;

      int occupyIndex = env.GetEnvelopeFirstUnoccupiedIndex ();
      if ( occupyIndex == -1 ) 
      { 
        continue; // no free spot on this envelope
      } 

      Vector3 standCoverPos = env.GetPositionByOccupyIndex ( occupyIndex );

      // is it close enough?
      Vector3 vecStand = standCoverPos - charPos;
      vecStand.y = 0.0f;

      float length = Mathf.Sqrt ( vecStand.sqrMagnitude );

      float distance = CTools.GetPathDistance ( standCoverPos, charPos );
      float distanceSqr = distance * distance;

      // negative path distance to possible stand position
      if ( distance < 0.0f )
      {
        continue; // no path presumably
      }

      // if it closer than maximum path distance to possible stand position
      if ( distance > maxWalkDist )
      {
        continue; // too far on path to special stand; skip it
      }

      // is our distance to best envelope of this type more than distance to possible stand position
      if ( distanceSqr > minDist )
      {
        continue; // too far
      }

      // check if special stand behaiour is activated and possible stand position is outside circle
      if ( doesSpecSpotExists )
      {
        Vector2 env2D = new Vector2 ( env.transform.position.x, env.transform.position.z );
        Vector2 dir2D = new Vector2 ( spec.transform.position.x, spec.transform.position.z );

        if ( !CMathHelper.IsPointInCircle ( env2D, dir2D, spec.m_Radius ) )
        {
          continue;
        }
      }

      // dot product of look direction to enemy and possible stand position from char position
      float standDotEnemyDir = Vector3.Dot ( vecStand, vecLookEnemyXZ );

      // don't close to enemy (if it's in front) test
      if ( standDotEnemyDir > 0.0f &&
           distToEnemy - length < c_MinDistanceBetweenCoverAndEnemy )
        continue; // don't run around near players

      // check if our direction to target is similar enough to envelope forward vector
      Vector3 targetDir = enemyPos - standCoverPos;
      float dot = Vector3.Dot ( -env.GetForwardVector (), targetDir.normalized );
      if ( dot < c_ValidSafeObstacleCosA )
      {
        continue; // shouldn't be able to protect us from targetDir
      }

      // if this stand position is in the back but AI is ordered defensive one
      if ( disposition == ECoverSearchDisposition.DEFENSIVE &&
           standDotEnemyDir > 0.0f )
      {
        continue;
      }

      // if this stand position is the front (closer to enemy) one but AI is ordered agressive
      if ( disposition == ECoverSearchDisposition.AGRESSIVE &&
           standDotEnemyDir < 0.0f )
      {
        continue;
      }

      int occupancyIdx;
      float candidateQuality = CCoverEnvelope.GetPotentialCoverWorstQuality ( standCoverPos, enemyAgainst.GetCharType (), out occupancyIdx );
      if ( candidateQuality > 0.0f && candidateQuality < 1.0f )
      {
        bestEnvelope = env;
        minDist = distanceSqr;
        standPosition = standCoverPos;
      }

      // better than nothing perfect cover
      if ( candidateQuality == 1.0f && distanceSqr < minDist2 )
      {
        bestEnvelope2 = env;
        minDist2 = distanceSqr;

        bestEnvelope2Pos = standCoverPos;
      }
    } // for

    // we have found imperfect cover
    if ( bestEnvelope )
    {
      return bestEnvelope;
    } // if

    if ( bestEnvelope2 )
    {
      standPosition = bestEnvelope2Pos;
      return bestEnvelope2;
    } // if

    // no cover
    standPosition = m_Character.transform.position;
    return null;
  }

  public void GetShootingPositionAndDirectionForTarget ( 
                    CCharacter target, out Vector3 position, out Vector3 direction, out float distance )
  {
    float head_offset = m_Character.GetMovementComponent ().IsStanding () ? c_PotentialHeadPosStand : 0.5f;
    Vector3 src_pos = m_Character.transform.position + head_offset * Vector3.up;
    GameObject dest_bt = target.GetBodyTarget ( ECharBodyTargetTypes.CHEST );
    if ( !CheckOpponentChestVisibility ( target ) )
    {
      dest_bt = target.GetBodyTarget ( ECharBodyTargetTypes.HEAD );
    }
    position = dest_bt.transform.position;
    direction = ( dest_bt.transform.position - src_pos ).normalized;
    distance = Vector3.Distance ( dest_bt.transform.position, src_pos );
  }

  public Vector3 GetShootingMissedDirection( Vector3 baseDir )
  {
    float direction = 1.0f;
    int selAlt = UnityEngine.Random.Range ( 0, 2 );
    if ( selAlt > 0 )
    {
      direction = -direction;
    }

    Vector3 localLookVec = Vector3.Cross ( baseDir, Vector3.up );
    Vector3 axisPitchRight = Vector3.Cross ( localLookVec, baseDir );

    return ( Quaternion.AngleAxis ( direction * c_MaxShootDispAngle, axisPitchRight ) * baseDir ).normalized;
  }

  //-----------------------------------------------------
  // For debug

  public int Get_PrevVisEnemiesCount()
  {
    return m_PrevVisEnemiesCount;
  }

  public CCharacterVisDictionaryLocal Get_AwareOf()
  {
    return m_AwareOf;
  }

  public CCharacterVisDictionaryLocal Get_Companions()
  {
    return m_Companions;
  }
}
