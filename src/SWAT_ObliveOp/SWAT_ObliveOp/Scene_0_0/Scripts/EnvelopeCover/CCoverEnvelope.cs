/*
 * Marks one stretch of cover in the scene and hands out standing slots along it to characters.
 * Start caches the neighbour envelopes named by m_PrevEnvelope and m_NextEnvelope, the facing
 * vectors, a width taken from the first child's scale, and a slot array sized from that width.
 * Callers turn a hit point into an envelope and slot with GetTargetPos, claim it with
 * OccupyByCharacter and free it with UnoccupyByCharacter. If the hit slot is taken, GetTargetPos
 * searches other free slots here, then neighbouring envelopes along the prev/next chain. Static
 * helpers rate cover by raycasts from known enemies, find the nearest unlocked envelope, toggle
 * debug visibility and locks on all envelopes, and work out facing and peek-shooting for
 * characters in cover.
 */
using UnityEngine;
using System.Collections.Generic;

public class CCoverEnvelope : MonoBehaviour
{
	// Public Members ////////////////////////////////////////////////////

	public ECoverEnvelopeType m_CoverType = ECoverEnvelopeType.CET_MIDDLE_STAND;

	// Width of the envelope
	private float m_Width = 0.0f;

	// Previous Envelopes
	public GameObject m_PrevEnvelope = null;

	// Next Envelope	
	public GameObject m_NextEnvelope = null;

	// Unique name of this cover envelope
	public string m_UniqueName = string.Empty;

	// Private Members ////////////////////////////////////////////////////

	// Whether this cover is locked.
	private bool m_IsLocked = false;

	/// <summary>
	/// Cached in Start and null until then; GetNearerEnvelope reads a neighbour's copy, so that
	/// neighbour's Start must have run too.
	/// </summary>
	private Transform m_Transform = null;

	// For less computations, we store some reference
	// And some values that we need that are quite static
	private CCoverEnvelope m_PrevEnvelopeScript = null;
	/// <summary>
	/// Both neighbour scripts stay null when no GameObject is linked or it has no CCoverEnvelope;
	/// the chain walks in GetTargetPos stop at a null.
	/// </summary>
	private CCoverEnvelope m_NextEnvelopeScript  = null;
	/// <summary>
	/// World-space forward of the envelope, taken once in Start; later rotations of the object are
	/// not picked up here, unlike GetRotation.
	/// </summary>
	private Vector3 m_ForwardVector = Vector3.zero;
	/// <summary>
	/// World-space right at Start; middle slots are laid out along it from its negative end, so
	/// slot 0 is the leftmost.
	/// </summary>
	private Vector3 m_RightVector = Vector3.zero;

	// Number of positions at this envelope. Each cover can have up to two positions (duck only, middle only
	// or duck and stand)
	private int m_PositionsCount = 0;
	/// <summary>
	/// One entry per slot; a null entry means the slot is free. Null before Start, which every
	/// query below checks except OccupyByCharacter and UnoccupyByCharacter.
	/// </summary>
	private CCharacter[] m_PositionsOccupied = null;

	/// <summary>
	/// Shared by all envelopes; starts false to match the renderers Start hides, and lets
	/// ShowEnvelopes skip calls that change nothing.
	/// </summary>
	private static bool s_EnvelopesShown = false;

	#region Constants.

	/* The maximum angle in cosines of the angle of attack, relative to the cover
	 * that is considered great. 
	 * 
	 * Cos 70 = 0.34.
	 */
	private const float c_CoverAngleCos = 0.34f;

	/// <summary>
	/// Corner spot offsets: c_CornerSideOffset moves the spot along forward, c_CornerWallOffset
	/// moves it back inward from the envelope's end.
	/// </summary>
	private const float c_CornerSideOffset = 0.25f;
	private const float c_CornerWallOffset = 0.25f;
	/// <summary>
	/// Distance middle slots are pushed along forward from the envelope's line.
	/// </summary>
	private const float c_MiddleWallOffset = 0.25f;
	/// <summary>
	/// Slot width: sets both the slot count in Start and the spacing between slot centres.
	/// </summary>
	private const float c_CharacterWidth = 0.75f;
	/// <summary>
	/// Used two ways: local rotations beyond ±45° count as left or right, and a blocked shot must
	/// be more than 45° from the character's facing to trigger a peek.
	/// </summary>
	private const float c_ModusOperandiFrontAngle = 45.0f;

	#endregion

	/// <summary>
	/// Static, so one flag for every envelope; Start calls RestoreSettings while it is false.
	/// </summary>
	private static bool s_SettingsRestored = false;

	// Use this for initialization
	void Start()
	{
		// Fetch Prev and Next Envelope
		if (m_PrevEnvelope)
		{
			// GetComponent gives null if the linked object has no CCoverEnvelope, leaving the
			// neighbour unusable.
			m_PrevEnvelopeScript = m_PrevEnvelope.GetComponent(typeof(CCoverEnvelope)) as CCoverEnvelope;
		}

		if (m_NextEnvelope)
		{
			m_NextEnvelopeScript = m_NextEnvelope.GetComponent(typeof(CCoverEnvelope)) as CCoverEnvelope;
		}
		
		// Must be cached before the vectors below and before any slot position is computed.
		m_Transform = transform;
		
		m_ForwardVector = m_Transform.rotation * Vector3.forward;
		m_RightVector = m_Transform.rotation * Vector3.right;

		// Get the scale of the line.
		m_Width = m_Transform.GetChild(0).lossyScale.x;

		// If we didn't restore the show cover setting, do it now.
		if (!s_SettingsRestored)
		{
			RestoreSettings();
		}

		// Adjust the number of positions according to the width
		if (m_CoverType == ECoverEnvelopeType.CET_MIDDLE_DUCK || m_CoverType == ECoverEnvelopeType.CET_MIDDLE_STAND)
		{
			// Example: width 2.0 gives ceil((2.0 - 0.75) / 0.75) = ceil(1.67) = 2 slots; width 0.5
			// gives ceil(-0.33) = 0, raised to the minimum of 1.
			m_PositionsCount = Mathf.Max(Mathf.CeilToInt((m_Width - c_CharacterWidth) / c_CharacterWidth), 1);
		}
		else
		{
			// Corner envelopes always have exactly one slot, whatever their width.
			m_PositionsCount = 1;
		}

		if (m_PositionsCount > 0)
		{
			// A new array is all null, so every slot starts free.
			m_PositionsOccupied = new CCharacter[m_PositionsCount];
		}
		
		// Hide the line at start time. Do not want that to show.
		foreach(Transform child in transform)
		{
			// Hides the envelope's debug geometry at runtime; ShowEnvelopes switches these same
			// child renderers back on.
			if (child.renderer)
			{
				child.renderer.enabled = false;
			}
		}
	}

	/// <summary>
	/// Linear search for the character's slot; -1 when not found or before Start. A null argument
	/// matches, and so returns, the first free slot.
	/// </summary>
	public int GetOccupyPosByChar(CCharacter character)
	{
		if (m_PositionsOccupied == null)
		{
			return -1;
		}
			
		for (int i = 0; i < m_PositionsCount; i++)
		{
			if (m_PositionsOccupied[i] == character)
			{
				return i;
			}
		}

		return -1;
	}

	public Vector3 GetForwardVector()
	{
		return m_ForwardVector;
	}

	/// <summary>
	/// Only the width changes; the slot count and array from Start stay, so later position math
	/// mixes the new width with the old count.
	/// </summary>
	public void SetWidth(float val)
	{
		m_Width = val;
	}

	public float GetWidth()
	{
		return m_Width;
	}

	/* Returns in world space y-coordinates the offset position
	 * from GetPositionByOccupyIndex() at which the grenade should
	 * be put.
	 */
	public Vector3 GetGrenadeOffsetPosition()
	{
		// Middle stand has no case, so it gets a zero offset.
		Vector3 grenade_offset_pos = Vector3.zero;

		switch (m_CoverType)
		{
			case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
			case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
			case ECoverEnvelopeType.CET_MIDDLE_DUCK:
			{
				// All duck types place the grenade one unit straight up.
				grenade_offset_pos = Vector3.up;
				break;
			}
			case ECoverEnvelopeType.CET_LEFTCORNER_STAND:
			{
				// Cross(forward, up) points to the envelope's left: for forward (0,0,1) it is
				// (-1,0,0). Left corners move half a unit that way plus one unit up.
				grenade_offset_pos = 
					0.5f * Vector3.Cross (m_ForwardVector, Vector3.up) +
					1.0f * Vector3.up;
				break;
			}
			case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:
			{
				// Mirror of the left corner: half a unit to the envelope's right plus one unit up.
				grenade_offset_pos = 
					- 0.5f * Vector3.Cross (m_ForwardVector, Vector3.up) + 
					1.0f * Vector3.up;
				break;
			}
		}

		return grenade_offset_pos;
	}

	/* Returns in world space y-coordinates the offset position
	 * from GetPositionByOccupyIndex() at which the head of the peeking
	 * or watching char is.
	 */
	public Vector3 GetHeadInPeekOffset(bool watcher)
	{
		// Middle stand, and corner stand when not a watcher, keep a zero offset.
		Vector3 head_in_peek_offset = Vector3.zero;

		switch (m_CoverType)
		{
			case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
			case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
			case ECoverEnvelopeType.CET_MIDDLE_DUCK:
			{
				head_in_peek_offset = 0.5f * Vector3.up;
				break;
			}
			case ECoverEnvelopeType.CET_LEFTCORNER_STAND:
			{
				if (watcher)
				{
					// Only a watcher's head shifts, 0.7 units toward the envelope's left; the
					// right corner uses the opposite sign.
					head_in_peek_offset = 0.7f * Vector3.Cross (m_ForwardVector, Vector3.up);
				}

				break;
			}
			case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:
			{
				if (watcher)
				{
					head_in_peek_offset = -0.7f * Vector3.Cross (m_ForwardVector, Vector3.up);
				}

				break;
			}
		}

		return head_in_peek_offset;
	}

	public void OccupyByCharacter(CCharacter character, int pos)
	{
		// No range or occupancy check: an occupant already there is overwritten, and the array
		// must exist, so Start must have run. pos should come from the index lookups in this
		// class.
		m_PositionsOccupied[pos] = character;
	}

	public void UnoccupyByCharacter(CCharacter character)
	{
		// Clears only the first slot holding the character and does nothing if none does; the
		// array must already exist.
		for (int i = 0; i < m_PositionsOccupied.Length; i++)
		{
			if (m_PositionsOccupied[i] == character)
			{
				m_PositionsOccupied[i] = null;

				break;
			}
		}
	}
	
	public bool IsOccupied(int idx)
	{
		if (m_PositionsOccupied == null)
		{
			return false;
		}

		// idx must lie within the slot count; only the null array is guarded.
		return m_PositionsOccupied[idx] != null;
	}

	/// <summary>
	/// Scans from slot 0, so the leftmost free slot wins.
	/// </summary>
	public int GetEnvelopeFirstUnoccupiedIndex()
	{
		if (m_PositionsOccupied == null)
		{
			return -1;
		}

		for (int i = 0; i < m_PositionsOccupied.Length; i++)
		{
			if (m_PositionsOccupied[i] == null)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Nearest free slot to hitPos by squared distance. The strict comparison keeps the lower index
	/// on ties; -1 when every slot is taken.
	/// </summary>
	public int GetEnvelopeUnoccupiedIndex(Vector3 hitPos)
	{
		float dist = float.MaxValue;
		int idx = -1;

		if (m_PositionsOccupied == null)
		{
			return -1;
		}

		for (int i = 0; i < m_PositionsOccupied.Length; i++)
		{
			if (m_PositionsOccupied[i] == null)
			{
				float thisDist = (GetPositionByOccupyIndex(i) - hitPos).sqrMagnitude;

				if (thisDist < dist)
				{
					dist = thisDist;
					idx = i;
				}
			}
		}

		return idx;
	}

	/// <summary>
	/// Returns the position to move to and, through the out values, the envelope and slot to claim;
	/// claiming is left to the caller. Order: the slot under the hit point; else the nearest free
	/// slot here, swapped for the nearer neighbour's free slot if that is closer; else the first
	/// envelope with a free slot along each chain direction. If nothing is free anywhere, envelope
	/// is null, envelopePos is -1 and the hit slot here moved one unit along forward is returned.
	/// </summary>
	public Vector3 GetTargetPos(Vector3 envHitPos, out CCoverEnvelope envelope, out int envelopePos)
	{	
		Vector3 retPos;
		
		// Default result; the neighbour branches below overwrite it.
		envelope = this;

		if (m_PositionsOccupied != null)
		{
			envelopePos = GetOccupyIndexByHitPos(envHitPos);

			// The slot directly under the hit point is taken, so search other slots.
			if (m_PositionsOccupied[envelopePos] != null)
			{
				envelopePos = GetEnvelopeUnoccupiedIndex(envHitPos);

				if (envelopePos != -1)
				{
					Vector3 closestEnvelopePos = GetPositionByOccupyIndex(envelopePos);
					// Picks the neighbour by its centre's distance, not by its slots.
					CCoverEnvelope nearerEnvelope = GetNearerEnvelope(envHitPos);

					if (nearerEnvelope)
					{
						int	otherEnvelopePos = nearerEnvelope.GetEnvelopeUnoccupiedIndex (envHitPos);
						if (otherEnvelopePos != -1)
						{
							// The neighbour's slot is used only if strictly closer; ties stay on
							// this envelope.
							if ((GetPositionByOccupyIndex(envelopePos) - envHitPos).sqrMagnitude >
							    (nearerEnvelope.GetPositionByOccupyIndex(otherEnvelopePos) - envHitPos).sqrMagnitude)
							{
								// Use nearer envelope
								envelope = nearerEnvelope;
								closestEnvelopePos = nearerEnvelope.GetPositionByOccupyIndex(otherEnvelopePos);
								envelopePos = otherEnvelopePos;
							}
						}
					}

					// Reached only with a free slot here; a full envelope falls through to the
					// chain walk with envelopePos at -1.
					return closestEnvelopePos;
				}
			}
			else
			{
				// The slot under the hit point is free, so it is taken as is.
				return GetPositionByOccupyIndex(envelopePos);
			}
		}
		else
		{
			// Before Start there are no slots, so the envelope counts as full and the chain search
			// runs.
			envelopePos = -1;
		}

		if (envelopePos == -1)
		{
			// envelope is still this here, so both walks start at this envelope's direct
			// neighbours and skip every full envelope until one has a free slot.
			CCoverEnvelope prevNext = envelope.m_PrevEnvelopeScript;
			int prevNextPos = -1;
			while (prevNext)
			{
				if ((prevNextPos = prevNext.GetEnvelopeUnoccupiedIndex(envHitPos)) >= 0)
				{
					break;
				}

				prevNext = prevNext.m_PrevEnvelopeScript;
			}
			
			CCoverEnvelope nextNext = envelope.m_NextEnvelopeScript;
			int nextNextPos = -1;
			while (nextNext)
			{
				if ((nextNextPos = nextNext.GetEnvelopeUnoccupiedIndex(envHitPos)) >= 0)
				{
					break;
				}
				
				nextNext = nextNext.m_NextEnvelopeScript;
			}
			
			// Free slots found in both directions: the closer one wins, and a tie goes to the next
			// side.
			if (prevNext && nextNext)
			{
				Vector3 prevPos = prevNext.GetPositionByOccupyIndex(prevNextPos);
				Vector3 nextPos = nextNext.GetPositionByOccupyIndex(nextNextPos);
				
				if ( (prevPos - envHitPos).sqrMagnitude <
				    (nextPos - envHitPos).sqrMagnitude )
				{
					// Use previous
					
					envelope = prevNext;
					envelopePos = prevNextPos;
					// envHitPos is reused to carry the chosen slot position to the return at the
					// end.
					envHitPos = prevPos;
				}
				else
				{
					// Use next next
					
					envelope = nextNext;
					envelopePos = nextNextPos;
					envHitPos = nextPos;
				}
			}
			else if (prevNext)
			{
				envelope = prevNext;
				envelopePos = prevNextPos;
				envHitPos = prevNext.GetPositionByOccupyIndex(prevNextPos);
			}
			else if (nextNext)
			{
				envelope = nextNext;
				envelopePos = nextNextPos;
				envHitPos = nextNext.GetPositionByOccupyIndex(nextNextPos);
			}
			else
			{
				// No free slot in either direction; the fallback below applies.
				envelope = null;
			}
		}
		else 
		{
			return GetPositionByOccupyIndex(envelopePos);
		}

		if (envelope != null)
		{
			retPos = envHitPos;
		}
		else
		{
			// Fallback: the slot under the original hit point on this envelope, pushed one unit
			// along forward.
			retPos = GetPositionByOccupyIndex (GetOccupyIndexByHitPos(envHitPos)) + m_ForwardVector;
		}

		return retPos;
	}

	/// <summary>
	/// Middle envelopes spread their slots across the width; corners have a single fixed spot, so
	/// index is ignored.
	/// </summary>
	public Vector3 GetPositionByOccupyIndex(int index)
	{
		if (m_CoverType == ECoverEnvelopeType.CET_MIDDLE_DUCK || m_CoverType == ECoverEnvelopeType.CET_MIDDLE_STAND)
		{
			return ComputeMiddleTargetPos(index);
		}
		else
		{
			return ComputeCornerTargetPos();
		}
	}

	/// <summary>
	/// Compares the two neighbours' centres to hitPos; prev wins ties since next must be strictly
	/// closer. Null when neither is linked.
	/// </summary>
	private CCoverEnvelope GetNearerEnvelope(Vector3 hitPos)
	{
		float prevSqrDist = float.MaxValue;
		CCoverEnvelope nearerEnvelope = null;
		
		if (m_PrevEnvelopeScript)
		{
			prevSqrDist = (m_PrevEnvelopeScript.m_Transform.position - hitPos).sqrMagnitude;
			nearerEnvelope = m_PrevEnvelopeScript;
		}
		
		if (m_NextEnvelopeScript)
		{
			if ((m_NextEnvelopeScript.m_Transform.position - hitPos).sqrMagnitude < prevSqrDist)
			{
				nearerEnvelope = m_NextEnvelopeScript;
			}
		}

		return nearerEnvelope;
	}

	/// <summary>
	/// Example for width 2 on a left corner: centre + 0.25·forward − 1.0·right + 0.25·right, so the
	/// spot sits 0.75 toward the left end. Right corners flip right and sit at the other end.
	/// </summary>
	private Vector3 ComputeCornerTargetPos()
	{
		Vector3 right;
		
		if (m_CoverType == ECoverEnvelopeType.CET_LEFTCORNER_DUCK ||
		    m_CoverType == ECoverEnvelopeType.CET_LEFTCORNER_STAND)
		{
			right = m_RightVector;
		}
		else
		{
			right = -m_RightVector;
		}
		
		return m_Transform.position + m_ForwardVector * c_CornerSideOffset - right * (m_Width / 2.0f) + right * c_CornerWallOffset;
	}
	
	/// <summary>
	/// Centres the slot row in the width, leaving equal spare space at both ends. Example, width 2,
	/// 2 slots: startOffset = (2 − 1.5) / 2 = 0.25, so slot 0 is at −0.75 + 0.375 = −0.375 along
	/// right and slot 1 at +0.375, both 0.25 forward.
	/// </summary>
	private Vector3 ComputeMiddleTargetPos(int index)
	{
		float startOffset = (m_Width - m_PositionsCount * (float)c_CharacterWidth) / 2.0f;
		
		Vector3 forward = m_ForwardVector * c_MiddleWallOffset;
		
		return m_Transform.position - m_RightVector * (m_Width / 2.0f - startOffset) + m_RightVector * (c_CharacterWidth / 2.0f + index * c_CharacterWidth) + forward;
	}
	
	/// <summary>
	/// Inverse of ComputeMiddleTargetPos along local x. Example, width 2 with 2 slots: local x 0.1
	/// becomes 0.1 + 0.75 = 0.85, and floor(0.85 / 0.75) = slot 1; local x −2 becomes −1.25, floors
	/// to −2, and is clamped to 0.
	/// </summary>
	public int GetOccupyIndexByHitPos(Vector3 hitpos)
	{
		if (m_CoverType == ECoverEnvelopeType.CET_MIDDLE_DUCK || m_CoverType == ECoverEnvelopeType.CET_MIDDLE_STAND)
		{
			// Get the hit position in local space.
			float localHitX = m_Transform.InverseTransformPoint(hitpos).x;

			// Get the left position of the envelope
			float startOffset = (m_Width - m_PositionsCount * c_CharacterWidth) / 2.0f;

			// Transform to origin
			localHitX += m_Width / 2.0f - startOffset;

			// Transform back and divide through width to get occupy pos
			int occupyIndex = Mathf.FloorToInt(localHitX / c_CharacterWidth);

			// Clamp to possible values.
			if (occupyIndex < 0)
			{
				occupyIndex = 0;
			}

			// Hits past the right end map to the last slot, as hits past the left end map to slot
			// 0.
			if (occupyIndex >= m_PositionsCount)
			{
				occupyIndex = m_PositionsCount - 1;
			}

			return occupyIndex;
		}
		else
		{
			// Corners have only slot 0.
			return 0;
		}
	}

	/// <summary>
	/// Shows or hides the child renderers of every envelope found in the scene, then records the
	/// flag; repeated calls with the same value do nothing.
	/// </summary>
	public static void ShowEnvelopes(bool show)
	{
		// We Only want to set if it got changed.
		if (show == s_EnvelopesShown)
		{
			return;
		}

		CCoverEnvelope[] allCoverEnvelopes = FindObjectsOfType(typeof(CCoverEnvelope)) as CCoverEnvelope[];

		foreach(CCoverEnvelope env in allCoverEnvelopes)
		{
			foreach(Transform child in env.m_Transform)
			{
				if (child.renderer != null)
				{
					child.renderer.enabled = show;
				}
			}
		}
		
		s_EnvelopesShown = show;
		// Passes the new flag to CTools.StoreBool under the key shown.
		CTools.StoreBool(s_EnvelopesShown, "Prefs_ShowCoverEnvelopes", string.Empty);
	}


	/////////////////////////////////////////////////// GETTING nice envelopes

	/* 
	 * returns 0 to 1. 0 - covered from all attackers, 1 - not covered from  at least one attacker.
	 */
	public static float GetPotentialCoverQuality(Vector3 groundPos, CCharacter attacker)
	{
		// Traced by raycast result: if the head ray reports no hit, the result stays 1. If it
		// reports a hit, the chest ray decides: no hit gives 0, a hit gives 0.5.
		float cover_eval = 1f;
		
		// Head and chest heights of a character standing at groundPos, and the attacker's eye
		// height, measured up from each ground position.
		Vector3 runnerHeadPos = groundPos + 1.5f * Vector3.up;
		Vector3 runnerChestPos = groundPos + 0.7f * Vector3.up;
		Vector3 attackerMouthPos = attacker.transform.position + 1.5f * Vector3.up;
		
		Vector3 attackerHeadDir = runnerHeadPos - attackerMouthPos;
		float attackerHeadDist = Mathf.Sqrt(attackerHeadDir.sqrMagnitude);
		RaycastHit attackerHeadHit;
		Ray attackerHeadRay = new Ray(attackerMouthPos, attackerHeadDir);
		// Rays are 0.2 shorter than the real distance, so they stop just before reaching the
		// target point.
		bool coveredInHead = !CTools.Raycast(attackerHeadRay, out attackerHeadHit, attackerHeadDist - 0.2f, 2u);
		
		if (!coveredInHead)
		{
			Vector3 attackerChestDir = runnerChestPos - attackerMouthPos;
			float attackerChestDist = Mathf.Sqrt(attackerChestDir.sqrMagnitude);
			Ray attackerChestRay = new Ray(attackerMouthPos, attackerChestDir);
			// Reuses the head hit variable as the out slot; only the boolean is used.
			bool coveredInChest = !CTools.Raycast(attackerChestRay, out attackerHeadHit, attackerChestDist - 0.2f, 2u);
			
			cover_eval = coveredInChest? 0f : 1f * 0.5f;
		}

		return cover_eval;
	}

	/// <summary>
	/// Worst (lowest) score of GetPotentialCoverQuality over all living known enemies, with
	/// threat_count counting those scoring below 1. Example: scores 1, 0.5 and 0 give 0 with
	/// threat_count 2. With no living enemies it returns 1; types other than TERRORIST and OPERATOR
	/// return 0.
	/// </summary>
	public static float GetPotentialCoverWorstQuality(Vector3 groundPos, ECharType attacker_char_type, out int threat_count)
	{
		float cover_eval = 1f;
		threat_count = 0;
		
		// Get all the enemies for the evaluator char.
		List<CCharacter> allEvalEnemyChars;
		
		switch(attacker_char_type)
		{
			case ECharType.TERRORIST:
			{
				allEvalEnemyChars = CCharacterManager.GetKnownEnemies(ECharType.TERRORIST);
				break;
			}
			case ECharType.OPERATOR:
			{
				allEvalEnemyChars = CCharacterManager.GetKnownEnemies(ECharType.OPERATOR);
				break;
			}
			default:
			{
				return 0f;
			}
		}
		
		// Evaluate according to the enemies
		foreach (CCharacter enemyChar in allEvalEnemyChars)
		{
			if (enemyChar.GetCurrState() != ECharStates.DEAD)
			{
				float envelope_cover_eval_for_char = GetPotentialCoverQuality(groundPos, enemyChar);
				if (envelope_cover_eval_for_char < cover_eval)
				{
					cover_eval = envelope_cover_eval_for_char;
				}
				if (envelope_cover_eval_for_char < 1.0f)
				{
					++threat_count;
				}
			}
		}

		return cover_eval;
	}

	/// <summary>
	/// Sphere-casts downward from two units above origin with radius max_dist on the CoverEnvelope
	/// layer. Each hit collider's parent must carry a CCoverEnvelope, and is rated by its distance
	/// to origin. Locked envelopes are skipped; null if none qualify.
	/// </summary>
	public static CCoverEnvelope GetClosestCoverEnv(Vector3 origin, float max_dist)
	{
		CCoverEnvelope envelope_script = null;
		CCoverEnvelope closest_cover_envelope = null;
		float sqr_closest_dist = float.PositiveInfinity;

		LayerMask cover_mask = 1 << LayerMask.NameToLayer("CoverEnvelope");
		RaycastHit[] hit_array = Physics.SphereCastAll( origin + Vector3.up * 2.0f, max_dist, Vector3.down, 2.0f, cover_mask );

		foreach(RaycastHit hit in hit_array)
		{
			// A plain distance, though it is compared with sqr_closest_dist; with <= a later hit
			// at equal distance replaces an earlier one.
			float thisDist = Vector3.Distance (origin, hit.collider.transform.parent.gameObject.transform.position);

			if (thisDist <= sqr_closest_dist)
			{
				envelope_script = hit.collider.transform.parent.gameObject.GetComponent( typeof(CCoverEnvelope) ) as CCoverEnvelope;

				if (!envelope_script.IsLocked())
				{
					sqr_closest_dist = thisDist;

					closest_cover_envelope = envelope_script;
				}
			}
		}

		return closest_cover_envelope;
	}
	
	/////////////////////////////////////////////////// SETTINGS AND SAVING

	private static void RestoreSettings()
	{
	}
	
	/////////////////////////////////////////////////////// PUBLIC QUERIES

	public static bool EnvelopesShown()
	{
		return s_EnvelopesShown;
	}

	/// <summary>
	/// Returns a world yaw: the type's local rotation plus the envelope's yaw. Local values below
	/// −45 mark Left and above 45 mark Right, else Front. Example: right corner (local 90) on an
	/// envelope with yaw 30 gives Right and 120.
	/// </summary>
	public static float GetRotationByCoverEnvelope(CCoverEnvelope coverEnv, float charDestRotation, out ECoverDirection coverDirection)
	{
		coverDirection = ECoverDirection.EMODFront;

		float envelopeLocalRotY = GetLocalRotationByCoverEnvelope(coverEnv, charDestRotation);

		if (envelopeLocalRotY < -c_ModusOperandiFrontAngle)
		{
			coverDirection = ECoverDirection.EMODLeft;
		}
		else if (envelopeLocalRotY > c_ModusOperandiFrontAngle)
		{
			coverDirection = ECoverDirection.EMODRight;
		}

		float envelopeRotY = coverEnv.GetTransform().eulerAngles.y;

		return envelopeLocalRotY + envelopeRotY;
	}

	/// <summary>
	/// Middle duck faces whichever side holds the wanted rotation. Example, envelope yaw 0: target
	/// 30 gives DeltaAngle 30 and returns 90; target 200 gives −160 and returns −90. A delta of
	/// exactly 0 also returns −90.
	/// </summary>
	private static float GetLocalRotationByCoverEnvelope(CCoverEnvelope coverEnv, float charDestRotation)
	{
		switch(coverEnv.GetEnvelopeType())
		{
			case ECoverEnvelopeType.CET_MIDDLE_DUCK:
			{
				float relAngle = Mathf.DeltaAngle(coverEnv.GetTransform().eulerAngles.y, charDestRotation);

				if (relAngle > 0.0f && relAngle < 180.0f)
				{
					return 90.0f;
				}
				else
				{
					return -90.0f; 
				}
			}
			case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
			case ECoverEnvelopeType.CET_LEFTCORNER_STAND:
			{
				// Equals −90, facing left of the envelope.
				return 270.0f-360.0f;
			}
			case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
			case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:
			{
				return 90.0f; 
			}
			default:
			{
				// Middle stand, and any other type, keeps the envelope's own facing.
				return 0.0f;
			}
		}
	}
	
	/// <summary>
	/// Reads the live transform, unlike the forward and right vectors cached in Start.
	/// </summary>
	public float GetRotation()
	{
		return transform.rotation.eulerAngles.y;
	}

	/// <summary>
	/// Turn limits relative to the envelope's yaw, negative to the left; note max_right is the
	/// first out value. Left duck and right stand share (−90, 150), right duck and left stand share
	/// (−150, 90), and all other types use ±90.
	/// </summary>
	public void GetMaxCharRotAngleDelta(out float max_right, out float max_left)
	{
		switch(GetEnvelopeType())
		{
			case ECoverEnvelopeType.CET_LEFTCORNER_DUCK:
			{
				max_left = -90.0f;
				max_right = 150.0f;
				break;
			}
			case ECoverEnvelopeType.CET_RIGHTCORNER_DUCK:
			{
				max_left = -150f;
				max_right = 90.0f;
				break;
			}
			case ECoverEnvelopeType.CET_MIDDLE_DUCK:
			{
				max_left = -90f;
				max_right = 90.0f;
				break;
			}
			case ECoverEnvelopeType.CET_LEFTCORNER_STAND:
			{
				max_left = -150f;
				max_right = 90.0f;
				break;
			}
			case ECoverEnvelopeType.CET_RIGHTCORNER_STAND:
			{
				max_left = -90.0f;
				max_right = 150.0f;
				break;
			}
			default:
			{
				max_left = -90.0f;
				max_right = 90.0f;
				break;
			}
		}
	}

	/// <summary>
	/// Decides whether a shot from cover needs a peek animation. The aim yaw is checked against the
	/// type's limits turned into world yaw; a peek is chosen only when the aim falls outside them
	/// and lies more than 45° from the character's current facing. Otherwise a normal stand or duck
	/// shot is picked from the character's stance.
	/// </summary>
	public bool NeedPeekForShooting(CCharacter shooter, Vector3 shootingDir, out EShootAnimType shootAnimType, out Quaternion aimingRotation)
	{
		aimingRotation = Quaternion.identity;

		// Get the local shooting angles limitations.
		float maxAngleRight, maxAngleLeft;
		float cover_env_rotation = GetRotation();
		GetMaxCharRotAngleDelta(out maxAngleRight, out maxAngleLeft);
		// Limits become absolute: a middle duck envelope with yaw 90 gives the window 0 to 180.
		maxAngleRight += cover_env_rotation;
		maxAngleLeft += cover_env_rotation;

		// Get shooting angle
		float curRotation = Quaternion.LookRotation(shootingDir).eulerAngles.y;

		// Get the char rotation.
		float charRotation = CMathHelper.BaseAngle(shooter.GetMovementComponent().GetRotation());

		// Check whether we have to peek.
		float actualRotation = CMathHelper.ClampAngleToRange(curRotation, maxAngleLeft, maxAngleRight);

		// Exact comparison: any change made by the clamp means the aim lies outside the window.
		if (curRotation != actualRotation)
		{
			// Get delta angle relative to char
			float relativeShootingAngle = Mathf.DeltaAngle(charRotation, curRotation);

			// Make sure we are looking 45° around. Game mechanics fault makes aiming at the edge of the angles
			// Otherwise.
			if (Mathf.Abs(relativeShootingAngle) > c_ModusOperandiFrontAngle)
			{
				shootAnimType = GetPeekShootAnim(shooter, relativeShootingAngle);
				// Rotation that turns the direction into the wall (−forward) onto the shooting
				// direction.
				aimingRotation = Quaternion.FromToRotation(-m_ForwardVector, shootingDir);

				return true;
			}
		}

		/* No peek - evaluate whether duck or normal
		 * 
		 */
		if (shooter.GetMovementComponent().IsStanding())
		{
			shootAnimType = EShootAnimType.NormalStand;

		}
		else
		{
			shootAnimType = EShootAnimType.NormalDuck;
		}

		return false;
	}

	/* Simple helper function
	 * 
	 * Only call it if
	 * 		a) shooter is within a cover envelope
	 * 		b) shooter needs peek animations
	 * 
	 * There are three positions at which the shooter can 
	 * be.
	 * 
	 * 1.) in front of the envelope
	 * 2.) left of the envelopes
	 * 3.) right of the envelopes
	 * 
	 * -> return the corresponding anim.
	 */
	private EShootAnimType GetPeekShootAnim(CCharacter shooter, float deltaAngle)
	{
		CCharAnimation anim = shooter.GetAnimationComponent();

		if (Mathf.Abs(deltaAngle) < c_ModusOperandiFrontAngle)
		{
			return anim.GetPeekShootAnim(ECoverDirection.EMODFront);
		}
		else if (deltaAngle < 0.0f || deltaAngle > 180.0f)
		{
			return anim.GetPeekShootAnim(ECoverDirection.EMODLeft);
		}
		else
		{
			return anim.GetPeekShootAnim(ECoverDirection.EMODRight);
		}
	}
	
	/// <summary>
	/// Locks each envelope that has a non-empty unique name matching none of the four arguments.
	/// Unnamed envelopes are never locked, and none is ever unlocked here.
	/// </summary>
	public static void LockAllEnvs(string ignoredEnv1, string ignoredEnv2, string ignoredEnv3, string ignoredEnv4)
	{
		CCoverEnvelope[] allCoverEnvelopes = FindObjectsOfType(typeof(CCoverEnvelope)) as CCoverEnvelope[];
		
		foreach (CCoverEnvelope env in allCoverEnvelopes)
		{
			if (!string.IsNullOrEmpty(env.m_UniqueName) && 
				env.m_UniqueName != ignoredEnv1 &&
				env.m_UniqueName != ignoredEnv2 &&
				env.m_UniqueName != ignoredEnv3 &&
				env.m_UniqueName != ignoredEnv4)
			{
				env.LockCoverEnvelope(true);
			}
		}
	}
	
	/// <summary>
	/// A null or empty name applies the lock state to every envelope in the scene.
	/// </summary>
	public static void ToggleEnvelopeLocks(bool locked, string uniqueName)
	{
		CCoverEnvelope[] allCoverEnvelopes = FindObjectsOfType(typeof(CCoverEnvelope)) as CCoverEnvelope[];
		
		foreach (CCoverEnvelope env in allCoverEnvelopes)
		{
			if (string.IsNullOrEmpty(uniqueName) || env.m_UniqueName == uniqueName)
			{
				env.LockCoverEnvelope(locked);
			}
		}
	}

	/// <summary>
	/// Locks every envelope whose name differs, unnamed ones included; the matching envelope keeps
	/// its current state and is not unlocked.
	/// </summary>
	public static void LockAllEnvsBut(string uniqueName)
	{
		CCoverEnvelope[] allCoverEnvelopes = FindObjectsOfType(typeof(CCoverEnvelope)) as CCoverEnvelope[];
		
		foreach (CCoverEnvelope env in allCoverEnvelopes)
		{
			if (env.m_UniqueName != uniqueName)
			{
				env.LockCoverEnvelope(true);
			}
		}
	}

	/// <summary>
	/// Within this class only GetClosestCoverEnv consults the lock; slot queries and GetTargetPos
	/// ignore it.
	/// </summary>
	public void LockCoverEnvelope(bool locked)
	{
		m_IsLocked = locked;
	}
	
	public bool IsLocked()
	{
		return m_IsLocked;
	}

	/// <summary>
	/// Null until Start has cached it.
	/// </summary>
	public Transform GetTransform()
	{
		return m_Transform;
	}
	
	public ECoverEnvelopeType GetEnvelopeType()
	{
		return m_CoverType;
	}
	
	/// <summary>
	/// True when from_dir lies within about 70° of forward (cosine at least 0.34). Example:
	/// from_dir equal to forward gives 1 and true; a perpendicular one gives 0 and false, as does a
	/// zero vector.
	/// </summary>
	public bool IsGreatCover(Vector3 from_dir)
	{
		float cos = Vector3.Dot(from_dir.normalized, m_ForwardVector);
		return cos >= c_CoverAngleCos;
	}
}
