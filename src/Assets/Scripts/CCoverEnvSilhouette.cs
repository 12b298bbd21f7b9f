using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CCoverEnvSilhouette : MonoBehaviour
{
	/// <summary>
	/// Pool size, and so the most silhouettes that can show at once; ShowSilhouette returns without
	/// showing anything when every slot already has an envelope.
	/// </summary>
	const int c_MaxSilhouettes = 10;

	/// <summary>
	/// One pooled ghost character. A slot counts as free exactly when m_CCoverEnvelope is null,
	/// which is the test GetNotUsedSilhouetteIdx uses.
	/// </summary>
	private struct SilhouetteStruct
	{
		public GameObject 		m_GhostObject;
		public Transform		m_GhostTransform;

		public GameObject 		m_GhostBody;
		public GameObject 		m_GhostHead;	
		public Transform		m_GhostHeadTransform;	
		public GameObject 		m_GhostHelmet;	

		public Material 		m_GhostInvalidMat;
		public Material			m_GhostBasicMat;
		public Material 		m_GhostSnappedMat;
		public Material 		m_GhostCurrentMat;
	
		public string 			m_CurrGhostAnimPose;
		public bool				m_GhostObjIsActive;
		public bool				m_FadingOut;
		public bool				m_FadingIn;

		public CCoverEnvelope 	m_CCoverEnvelope; // To which envelope ghost is attached
		public int				m_CCoverEnvelopeIdx;
	}

	static SilhouetteStruct[] s_Silhouettes	= new SilhouetteStruct[c_MaxSilhouettes];
	/// <summary>
	/// Kept in step with the slots: ShowSilhouette adds an envelope when it claims a slot, and
	/// HideSilhouette removes it when the slot is freed.
	/// </summary>
	static List<CCoverEnvelope>	s_UsedEnvelopes = new List<CCoverEnvelope>(); // Envelopes that have a silhouette already setup

	/// <summary>
	/// The static methods reach the materials and start coroutines through this instance, so they
	/// depend on Start having run.
	/// </summary>
	static		CCoverEnvSilhouette s_Instance;

	GameObject	m_ParentGO;

	Material 		m_GhostBasicMat;
	Material 		m_GhostSnappedMat;
	Material 		m_GhostSnappedInvalidMat;

	/// <summary>
	/// The highlighted envelope and its pool slot; s_SnapEnvelopeIdx only has meaning while
	/// s_SnapEnvelope is non-null.
	/// </summary>
	static CCoverEnvelope	s_SnapEnvelope;
	static int 				s_SnapEnvelopeIdx;

	// Use this for initialization
	void Start()
	{
		m_ParentGO = new GameObject( "_SilhouettesPool" );
		m_ParentGO.transform.position = Vector3.zero;

		s_Instance = this;

		CreateSilhouettesPool();
		// Each material is instantiated as a copy, so assigning it or changing it here leaves the
		// loaded resource assets as they are.
		m_GhostBasicMat 		= Object.Instantiate( Resources.Load("Materials/CharGhostBasic") )   as Material;
		m_GhostSnappedMat 		= Object.Instantiate( Resources.Load("Materials/CharGhostSnapped") ) as Material;
		m_GhostSnappedInvalidMat= Object.Instantiate( Resources.Load("Materials/CharGhostSnappedInv") ) as Material;
		
	}


	/// <summary>
	/// Static fields keep their values across scene loads. This clears the instance, the highlight
	/// and the used-envelope list.
	/// </summary>
	public static void ResetStaticVars()
	{
		s_Instance = null;
		s_SnapEnvelope = null;
		s_UsedEnvelopes.Clear();
	
	}

	void CreateSilhouettesPool()
	{
		for( int idx = 0; idx < s_Silhouettes.Length; ++idx )
		{
			SilhouetteStruct silhStruct = new SilhouetteStruct();
			silhStruct.m_GhostObject = Object.Instantiate( Resources.Load("Prefabs/Characters/Soldier_Anim_LOD") ) as GameObject;

			// Clips are copied from the scene object "_Characters/Operator1" so every ghost can
			// play the same animation names; that object must exist when Start runs.
			Animation gameObjAnim = GameObject.Find("_Characters/Operator1").animation;
			foreach (AnimationState state in gameObjAnim)
			{
			    silhStruct.m_GhostObject.animation.AddClip(gameObjAnim[state.name].clip, state.name);
			}

			silhStruct.m_GhostTransform = silhStruct.m_GhostObject.transform;
			silhStruct.m_GhostTransform.parent = m_ParentGO.transform;
			silhStruct.m_GhostTransform.localPosition = Vector3.zero;
			// These child paths must match the prefab's hierarchy. Body, Heads and Helmet are
			// dereferenced straight away.
			silhStruct.m_GhostHeadTransform = silhStruct.m_GhostObject.transform.Find( "Hips/Spine/Spine1/Spine2/Neck/Head" );
			silhStruct.m_GhostBody = silhStruct.m_GhostObject.transform.Find( "Body" ).gameObject;
			silhStruct.m_GhostHead = silhStruct.m_GhostObject.transform.Find( "Heads" ).gameObject;
			silhStruct.m_GhostHelmet = silhStruct.m_GhostObject.transform.Find( "Helmet" ).gameObject;
			
			// Each ghost starts in the crouch idle pose and is then deactivated until
			// ShowSilhouette claims it.
			silhStruct.m_GhostObject.animation.Play( CCharAnimDefs.GetAnimName( ECharAnimations.IDLE_CROUCH ) );
			silhStruct.m_GhostObject.SetActive(false);
			
			s_Silhouettes[idx] = silhStruct;
		}
	}

	/// <summary>
	/// Finds envelopes whose colliders' parents lie within radius and measures horizontal distance
	/// to each one's index-0 position. For example, origin (0,5,0) and position (3,0,4) give 5,
	/// since y is replaced by origin's. It shows silhouettes for free envelopes other than the
	/// character's current one and returns the nearest within snapRadius. If none qualifies, the
	/// outputs stay null and Vector3.zero.
	/// </summary>
	public static void EvaluateNearCoverEnvelopes( Vector3 origin, float radius, float snapRadius, out CCoverEnvelope snapEnvelope, out Vector3 bestPos )
	{
		Vector3 		curPos = Vector3.zero;

		Collider[] 		objsInScene = Physics.OverlapSphere( origin, radius );

		float			bestDif = Mathf.Infinity;

		bestPos = Vector3.zero;
		snapEnvelope = null;

		CCoverEnvelope		currEnvelope = CCharacterManager.GetActiveCharMoveComp().GetCurrCoverEnv();

		List<CCoverEnvelope>	tmpUsedEnvelopes = new List<CCoverEnvelope>();

		foreach( Collider objInScene in objsInScene )
		{
			if( objInScene.transform.parent )
			{
				CCoverEnvelope envelope = objInScene.transform.parent.gameObject.GetComponent<CCoverEnvelope>();
				
				if( envelope )
				{
					curPos = envelope.GetPositionByOccupyIndex( 0 );
					float dist = Vector3.Distance( origin, new Vector3( curPos.x, origin.y, curPos.z ) );

					if( dist < radius )
					{
						if( envelope != currEnvelope &&  !envelope.IsOccupied( 0 ) )
						{
							tmpUsedEnvelopes.Add( envelope );
							if( dist < bestDif && dist < snapRadius )
							{
								bestDif = dist;
								snapEnvelope = envelope;
								bestPos = curPos;
							}
							ShowSilhouette( envelope, 0 );
						}

					}
				}
			}
		}

		// Iterates backwards because HideSilhouette removes entries from s_UsedEnvelopes.
		// Envelopes that left range or became occupied this call are hidden.
		for( int i = s_UsedEnvelopes.Count - 1; i >= 0; --i )
		{
			if( !tmpUsedEnvelopes.Contains( s_UsedEnvelopes[i] ) )
				HideSilhouette( s_UsedEnvelopes[i], 0 );
		}
	
	}

	/// <summary>
	/// Highlights only when the snap envelope changes, so repeated calls with the same envelope do
	/// nothing. Passing null drops the current highlight.
	/// </summary>
	public static void RefreshEnvHilite( CCoverEnvelope snapEnvelope )
	{
		if( snapEnvelope && s_SnapEnvelope != snapEnvelope )
		{
			HighliteSnapEnv( snapEnvelope, 0 );
		}
		else if( !snapEnvelope && s_SnapEnvelope )
			UnHighliteCurrSnapEnv();

	}

	
	public static void ShowSilhouette( CCoverEnvelope envelope, int envelopeIdx )
	{
		// Guard against duplicates: an envelope already in the list, or a slot matching both
		// envelope and index, keeps its existing ghost.
		if( s_UsedEnvelopes.Contains( envelope ) )  
		{
			return;
		}
	
		int temp;
		if( IsCoverEnvSilhouettePresent( envelope, envelopeIdx, out temp ) ) 
		{
			return; // Slhouette for this envelope is already shown..
		}

		int idx = GetNotUsedSilhouetteIdx();
		
		if( idx == -1 ) 
		{
			return; // No silhouettes left in pool!!
		}

		s_Silhouettes[idx].m_CCoverEnvelope = envelope;
		s_Silhouettes[idx].m_CCoverEnvelopeIdx = envelopeIdx;
 		s_Silhouettes[idx].m_GhostTransform.position =  envelope.GetPositionByOccupyIndex( envelopeIdx );
  		s_UsedEnvelopes.Add( envelope );
 
		CCharacter character = CCharacterManager.GetActiveChar();
						// The ghost faces along the last path segment from the active character,
						// flattened to the ground plane. Vector3.Angle is unsigned, so the sign
						// comes from the cross product. For dirToEnv (1,0,0): angle 90,
						// cross(forward, dir).y = 1, giving +90.
						Vector3 dirToEnv = CTools.GetPathLastFragmentDirection( character.transform.position, s_Silhouettes[idx].m_GhostTransform.position ).normalized;
						dirToEnv.y = 0.0f;
						float angle  = Vector3.Angle( dirToEnv, Vector3.forward );
						float rotSign = 1.0f;
						if( angle != 0.0f ) rotSign = Mathf.Sign( Vector3.Cross( Vector3.forward, dirToEnv ).y );

						ECoverDirection dir = ECoverDirection.EMODFront;
						float rot = CCoverEnvelope.GetRotationByCoverEnvelope( envelope, rotSign * angle, out dir );
		s_Silhouettes[idx].m_GhostTransform.rotation = Quaternion.Euler( new Vector3( 0.0f, rot, 0.0f ) );

		string animName = CCharAnimation.GetAnimNameForCoverEnv( envelope );
		// Set Material ------------------
		SetMaterial( idx, s_Instance.m_GhostBasicMat ); 
 		s_Silhouettes[idx].m_GhostObject.SetActive( true );
		s_Silhouettes[idx].m_GhostObject.animation.Play( animName );
		s_Instance.InitFade( idx, true );
	}

	/// <summary>
	/// The slot is freed at once by nulling its envelope, so it can be reclaimed while still
	/// fading. FadeOut deactivates the ghost only if no fade-in interrupts it.
	/// </summary>
	public static void HideSilhouette( CCoverEnvelope envelope, int envelopeIdx )
	{
		int idx;

		IsCoverEnvSilhouettePresent( envelope, envelopeIdx, out idx );
		if( envelope == s_SnapEnvelope )
			UnHighliteCurrSnapEnv();

		s_UsedEnvelopes.Remove( s_Silhouettes[idx].m_CCoverEnvelope );
		s_Silhouettes[idx].m_CCoverEnvelope = null;
		s_Instance.InitFade( idx, false );
	}

	void InitFade( int idx, bool fadeIn )
	{
		if( fadeIn )
			StartCoroutine( FadeIn( idx ) );
		else
			StartCoroutine( FadeOut( idx ) );
	}

	/// <summary>
	/// Raises alpha by 2 per second, so a fade from 0 takes about 0.3 s. It returns immediately if
	/// a fade-in is already running on the slot.
	/// </summary>
	IEnumerator FadeIn( int idx )
	{
		if( s_Silhouettes[idx].m_FadingIn ) yield break;

		s_Silhouettes[idx].m_FadingIn = true;

		float alpha = GetCurrAlpha( idx );
	 	while( alpha < 0.6f )
		{

	 		SetTransparency( idx, alpha );

			yield return 0;

			// Checked after each frame's yield; a fade-out that has started on this slot ends this
			// fade-in.
			if( s_Silhouettes[idx].m_FadingOut )
			{
				s_Silhouettes[idx].m_FadingIn = false;
				yield break;
			}
			alpha += Time.deltaTime * 2.0f;
		}

		s_Silhouettes[idx].m_FadingIn = false;
 	}

	/// <summary>
	/// Lowers alpha by 3 per second, so 0.6 reaches 0 in about 0.2 s. The ghost is then deactivated
	/// unless a fade-in interrupted.
	/// </summary>
	IEnumerator FadeOut( int idx )
	{
		if( s_Silhouettes[idx].m_FadingOut ) yield break;

		s_Silhouettes[idx].m_FadingOut = true;

		float alpha = GetCurrAlpha( idx );
	 	while( alpha > 0.0f )
		{

	 		SetTransparency( idx, alpha );

			yield return 0;

			if( s_Silhouettes[idx].m_FadingIn )
			{
				s_Silhouettes[idx].m_FadingOut = false;
				yield break;
			}
			alpha -= Time.deltaTime * 3.0f;
		}

		s_Silhouettes[idx].m_GhostObject.SetActive( false );
		s_Silhouettes[idx].m_FadingOut = false;
 	}
	
	/// <summary>
	/// The body's alpha stands for the whole ghost, since SetTransparency writes the same color to
	/// every part.
	/// </summary>
	float GetCurrAlpha( int idx )
	{
		return s_Silhouettes[idx].m_GhostBody.renderer.material.color.a;
	}

	/// <summary>
	/// Clears any old highlight first, then returns without highlighting if the envelope has no
	/// silhouette in the pool. Otherwise it swaps the material and cross-fades to the front cover
	/// animation over 0.3 s, stopping other clips.
	/// </summary>
	public static void HighliteSnapEnv( CCoverEnvelope envelope, int envelopeIdx, bool showAsInvalid = false )
	{
		UnHighliteCurrSnapEnv();

		s_SnapEnvelopeIdx = -1;

		if( !IsCoverEnvSilhouettePresent( envelope, envelopeIdx, out s_SnapEnvelopeIdx ) )
			return;

		s_SnapEnvelope = envelope;

		if( showAsInvalid )
		{
			SetMaterial( s_SnapEnvelopeIdx, s_Instance.m_GhostSnappedInvalidMat );
		}
		else
		{
			SetMaterial( s_SnapEnvelopeIdx, s_Instance.m_GhostSnappedMat );
		}


		ECoverDirection dir = ECoverDirection.EMODFront;
 		s_Silhouettes[s_SnapEnvelopeIdx].m_GhostObject.animation.CrossFade( CCharAnimation.GetCoverEnvelopeAnim( envelope, dir ), 0.3f, PlayMode.StopAll );

	}

	/// <summary>
	/// Only the material returns to basic; the cover animation from HighliteSnapEnv keeps playing.
	/// </summary>
	public static void UnHighliteCurrSnapEnv()
	{
		if( !s_SnapEnvelope ) return;

		SetMaterial( s_SnapEnvelopeIdx, s_Instance.m_GhostBasicMat );

	 	s_SnapEnvelope = null;
	}

	/// <summary>
	/// Linear search on the envelope and index pair; idx is -1 when no slot matches.
	/// </summary>
	static bool IsCoverEnvSilhouettePresent( CCoverEnvelope envelope, int envelopeIdx, out int idx  )
	{
		idx = -1;
		for( int i = 0; i < s_Silhouettes.Length; ++i )
		{
			if( s_Silhouettes[i].m_CCoverEnvelope == envelope && 
				s_Silhouettes[i].m_CCoverEnvelopeIdx == envelopeIdx )
			{
				idx = i;
				return true;
			}
		}
		return false;
	}

	static int GetNotUsedSilhouetteIdx()
	{
		for( int i = 0; i < s_Silhouettes.Length; ++i )
		{
			if( s_Silhouettes[i].m_CCoverEnvelope == null ) 
				return i;
		}

		return -1;
	}
	
	
	/// <summary>
	/// The helmet part is optional and is skipped when null.
	/// </summary>
	static void SetMaterial( int idx, Material mat )
	{
		s_Silhouettes[idx].m_GhostBody.renderer.material 		= mat;
		s_Silhouettes[idx].m_GhostHead.renderer.material 		= mat;
		if( s_Silhouettes[idx].m_GhostHelmet )
			s_Silhouettes[idx].m_GhostHelmet.renderer.material 		= mat;
	}

	/// <summary>
	/// Head and helmet take the body's full color, not just its alpha.
	/// </summary>
	static void SetTransparency( int idx, float alpha )
	{
		Color color = s_Silhouettes[idx].m_GhostBody.renderer.material.color;
		color.a = alpha;

		s_Silhouettes[idx].m_GhostBody.renderer.material.color 	= color;
		s_Silhouettes[idx].m_GhostHead.renderer.material.color 		= color;
		if( s_Silhouettes[idx].m_GhostHelmet )
			s_Silhouettes[idx].m_GhostHelmet.renderer.material.color 		= color;

	}

	/// <summary>
	/// Uses index 0, matching how EvaluateNearCoverEnvelopes shows silhouettes.
	/// </summary>
	public static void HideAllSilhouettes()
	{
		for( int i = 0; i < s_Silhouettes.Length; ++i )
		{
			if( s_Silhouettes[i].m_CCoverEnvelope )
				HideSilhouette( s_Silhouettes[i].m_CCoverEnvelope, 0 );
		}

	}

}
