/*
 * Holds the level's characters in per-side lists and tracks which operator the player controls,
 * all reached through static methods on the one scene instance that Awake registers. Start waits
 * for a playable, ready level, collects characters by tag, loads localized names and materials,
 * and then selects operator 0. Selection runs as a coroutine that closes open panels, switches the
 * selection index, swaps roof ghost modes, moves the camera and only then restores input. Each
 * turn, GetVisibilityOfCharacter builds one observer's local sight list and feeds
 * UpdateGlobalVisibility, which keeps two dictionaries: operators' sight of terrorists and
 * terrorists' sight of operators. The query, count and graphics-visibility methods later read
 * those dictionaries. Nearly every static method dereferences s_Instance, so they need Awake to
 * have run first.
 */
using UnityEngine;
using System;
using System.Collections;    
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class CCharacterManager : MonoBehaviour
{	
    /// <summary>
    /// Squared distance: 9 is 3 squared, the same value GetActivateStKillSqrDist returns.
    /// </summary>
    private const float c_StealthKillDistSqr = 9f;

    /// <summary>
    /// Set in Awake and cleared by ResetStaticVars and ResetInstance; the static accessors read
    /// every list and index through it.
    /// </summary>
    public static CCharacterManager s_Instance = null;
   
    
    /// <summary>
    /// Becomes true at the end of StoreAllExistingCharacters and false again in ResetStaticVars.
    /// </summary>
    public static bool    s_CharactersStored = false;
   
    /// <summary>
    /// Raised by OperatorIsIncap and lowered by OperatorIsHealed without any clamp, so
    /// IsAnyOperatorIncap is only right when every incapacitation is matched by exactly one heal.
    /// </summary>
    private int                            m_IncapOperatorsCount = 0;
   
    /// <summary>
    /// GetExistingCharacters refills these three lists from scene tags, sorted by GameObject name.
    /// A character's position in m_Operators is the operator index used for the name, portrait and
    /// color arrays.
    /// </summary>
    private List<CCharacter>               m_Terrorists = new List<CCharacter>();
    private List<CCharacter>               m_Operators  = new List<CCharacter>();
    private List<CCharacter>               m_Civilians  = new List<CCharacter>();
    /// <summary>
    /// Replaced with a new list of every CCharacter in the scene on each StoreAllExistingCharacters
    /// call, tagged or not.
    /// </summary>
    private List<CCharacter>               m_AllCharacters = new List<CCharacter>();
   
    /// <summary>
    /// These three are cached from the active operator's rig only when the selection moves to a
    /// different operator, so they keep pointing at that operator until the next switch.
    /// </summary>
    private static Transform               s_ActiveCharSpineTransform = null;
    private static Transform               s_ActiveCharHeadTransform = null;
    private static Transform               s_ActiveCharTransform = null;
    /// <summary>
    /// Only ResetStaticVars touches this here; EnableEnemySelRingRender does nothing while it is
    /// null.
    /// </summary>
    private static GameObject              s_EnemySelRing = null;
    
    private static CCharacter              s_FirstDeadOperator = null;
   
    /// <summary>
    /// Index into m_Operators, or -1 when nothing has been selected yet. Several getters use it to
    /// index arrays without checking it, so they need a selection to exist.
    /// </summary>
    private int                            m_ActiveOperatorIdx = -1;
    /// <summary>
    /// Written by DeselectActiveChar; SelectOperatorForNextTurn and ReselectActiveChar read it to
    /// restore the previous selection.
    /// </summary>
    private int                            m_LastActiveOperatorIdx = -1;
    private bool                           m_TeamDetected = false;
    /// <summary>
    /// Rings that were last switched on, kept so they can be refreshed off before another ring
    /// takes their place.
    /// </summary>
    private static CCharRing               s_ActiveCharSelRing = null;
    private static CCharRing               s_ActiveEnemySelRing= null;
   
    /// <summary>
    /// Toggled by SetSelectedEnemy: selecting the enemy that is already selected clears it.
    /// </summary>
    private CCharacter                     m_SelectedEnemy = null;
    
    /// <summary>
    /// Assigned together with m_SelectedEnemy when an enemy is selected.
    /// </summary>
    private Transform                      m_SelectedEnemyTransform = null;
   
   
    // hardcoded operator colors
    private Color[] m_OperatorColors = new Color[] {
        Color.red,              // ian
        Color.green,            // marco
        new Color(0.5f,0.5f,1,1),        // stan
        Color.yellow            // derek
    };
   
    // internal names
    private String[] m_TeamNames = new String[]
    {
        "Dummy 1",              // ian
        "Dummy 2",              // marco
        "Dummy 3",              // stan
        "Dummy 4"               // derek
    };
   
    // portrait bitmaps
    private String[] m_TeamPortraitBitmapNames = new String[]
    {
        "Ian",              // ian
        "Marco",            // marco
        "Stanley",          // stan
        "Derek"             // derek
    };
   
    // internal team names
    private String[] m_InternalTeamNames = new String[]
    {
        "IAN",                 // ian
        "MARCO",               // marco
        "STAN",                // stan
        "DEREK"                // derek
    };
   
   
    
    //-------------------------------------      
    
   
    private CCharacterVisDictionaryGlobal                         m_PlayerGlobalVisibility = new CCharacterVisDictionaryGlobal();
    /// <summary>
    /// Keyed by operators that terrorists have seen; the unnumbered dictionary above is keyed by
    /// terrorists that operators have seen. Each entry holds the last turn seen, the last known
    /// position and the observers in SeenByEnemies.
    /// </summary>
    private CCharacterVisDictionaryGlobal                         m_OpponentGlobalVisibility = new CCharacterVisDictionaryGlobal();
   
    /// <summary>
    /// Only honoured in debug builds; EnemiesAreIgnorant returns false otherwise.
    /// </summary>
    private static bool                                           s_DbgEnemiesAreIgnorant = false;   
            
    
    private CCharacter                                            m_ActCharStealthTargetChar = null;   
    
    /// <summary>
    /// Only held for the length of ShowCharacterSelectParticle.
    /// </summary>
    private ParticleSystem                                        m_CharSelectionParticle = null;
             
    
                                                                                 
    /// <summary>
    /// Counts operators that are not SLEEPING, so dead and incapacitated ones are included. Returns
    /// 0 when no instance exists, unlike most accessors, which would throw.
    /// </summary>
    public static int GetOperatorCount() 
    {
        int count = 0;
        if( s_Instance == null )
            return 0;
        foreach ( CCharacter o in s_Instance.m_Operators ) 
        {
            if ( o.GetCurrState() != ECharStates.SLEEPING )
                count++;
        }
        return count;
    }
   
   
   
    /// <summary>
    /// Sleeping and incapacitated operators are skipped. If chr is reached with no AP left, the
    /// answer is false at once. Otherwise the method is true when exactly one counted operator has
    /// AP. Example: A has 3 AP, B has 0, C is sleeping, chr is A: only A is counted, so the result
    /// is true.
    /// </summary>
    public static bool IsLastOperatorWithActionPoints( CCharacter chr )
    {
        int opWithAPCount = 0;
        foreach ( CCharacter o in s_Instance.m_Operators )
        {
            if ( o.GetCurrState() == ECharStates.SLEEPING || o.GetCurrState() == ECharStates.INCAPACITATED ) {}
            else if ( o.GetCharDataComponent().GetCurrAP() > 0 )
                opWithAPCount++;
            else if ( o == chr )
                return false;
        }
        return opWithAPCount == 1;
    }
    
    
    //-------------------------------------------  
    
    public static void ResetStaticVars()
    {
        // Clears the static references so a new scene starts with no leftover instance, rings or
        // dead-operator marker.
        s_Instance = null;
        s_CharactersStored = false;
        s_ActiveCharSelRing = null;
        s_ActiveEnemySelRing = null;    
        s_EnemySelRing = null;    
        s_FirstDeadOperator = null;
    }
    
    
    //-------------------------------------------  
    
    public static List<CCharacter>   GetOperatorsList()     { return s_Instance.m_Operators; }
    /// <summary>
    /// These list getters return the live lists, not copies, so callers that add or remove entries
    /// change the manager's state.
    /// </summary>
    public static int GetOperatorsCount()    { return s_Instance.m_Operators.Count; }
    public static List<CCharacter>   GetAllCharsList()      { return s_Instance.m_AllCharacters; }
    

    public static CCharacter[] GetAllChars()
    {
        // A copy in an array, so callers can loop over it while m_AllCharacters is replaced or
        // changed.
        return s_Instance.m_AllCharacters.ToArray();
    }
    
    
    public static List<CCharacter>   GetTerroristsList()    { return s_Instance.m_Terrorists; }
    public static int GetTerroristsCount()   { return s_Instance.m_Terrorists.Count; }
    
    /// <summary>
    /// Builds a new list on each call. Terrorists that are DEAD or PASSIVE are left out, while
    /// sleeping ones stay in.
    /// </summary>
    public static List<CCharacter> GetAliveTerroristsList()
    {
        List<CCharacter> aliveTerrs = new List<CCharacter>();
        for( int i = 0; i < GetTerroristsCount(); i++ )
        {
            CCharacter t = s_Instance.m_Terrorists[i];
            ECharStates state = t.GetCharState();
            if( state == ECharStates.DEAD || state == ECharStates.PASSIVE)
                continue;
            aliveTerrs.Add( t );
        }
        return aliveTerrs;
    }
    
    
    public static List<CCharacter>   GetCiviliansList()     { return s_Instance.m_Civilians; }
    public static int GetCiviliansCount()    { return s_Instance.m_Civilians.Count; }
       
        
    // returns current selected character as CCharacterScript
    public static CCharacter GetActiveChar()
    {
        // The Unity bool test is also false for a destroyed instance, not just a null reference.
        if( !s_Instance )
            return null;

        if (s_Instance.m_ActiveOperatorIdx == (int) -1)
            return null;
     
        // Only -1 is guarded; any other index must lie inside m_Operators.
        return s_Instance.m_Operators[ s_Instance.m_ActiveOperatorIdx ];
    }
   
    
    /// <summary>
    /// Counts operators that are neither DEAD nor SLEEPING. Incapacitated operators count only when
    /// incapIsActive is true. Example: one dead, one incapacitated and two fit operators gives 2,
    /// or 3 with incapIsActive.
    /// </summary>
    public static  int GetActiveOperatorsCount( bool incapIsActive = false )
    {
        int count = 0;
        foreach ( CCharacter o in s_Instance.m_Operators )
        {
            if ( o.GetCurrState() != ECharStates.DEAD && o.GetCurrState() != ECharStates.SLEEPING )
            {
                if (o.GetCurrState() == ECharStates.INCAPACITATED && !incapIsActive )
                    continue;
               
                count++;
            }
        }
       
        return count;
    }
    
   
    /// <summary>
    /// Returns the first incapacitated operator in list order, which is name order, or null when
    /// there is none.
    /// </summary>
    public static CCharacter GetAnyIncapOperator()
    {
        foreach( CCharacter o in s_Instance.m_Operators )
        {
            if ( o.GetCurrState() == ECharStates.INCAPACITATED )
                return o;    
        }

        return null;
    }
  
   
    // returns gameobject of currently selected character
    public static GameObject GetActiveCharGO()
    {
        if( !s_Instance )
            return null;
        if (s_Instance.m_ActiveOperatorIdx == -1 )
            return null;
       
        // Unity's equality operator also treats a destroyed operator object as null here.
        if ( s_Instance.m_Operators[ s_Instance.m_ActiveOperatorIdx ] == null )
            return null;

        return s_Instance.m_Operators[ s_Instance.m_ActiveOperatorIdx ].gameObject;
    }

   
    // get internal name like "MARCO"
    public static string GetIntNameForIdx( int idx )
    {
        // idx must be 0 to 3, the length of the name arrays; a larger index throws.
        return s_Instance.m_InternalTeamNames[ idx ];
    }


    public static string GetNameForIdx( int idx )
    {
        return s_Instance.m_TeamNames[ idx ];
    }

   
    /// <summary>
    /// Resolves a character from a stored name by looking for a child of the root object
    /// "_Characters", so characters have to sit directly under that object. Null, empty and the
    /// literal text "null" give null.
    /// </summary>
    public static CCharacter GetAnyCharForName(string name)
    {
        if ( String.IsNullOrEmpty(name) )
            return null;
        if ( name == "null" )
            return null;
        
        // In debug builds the " (CCharacter)" suffix that Unity's Object.ToString adds to
        // component names is removed before the lookup.
        if ( Debug.isDebugBuild )
            name = name.Replace(" (CCharacter)", string.Empty );
        
        var chGo =  (GameObject) GameObject.Find("_Characters/" + name );
        if ( !chGo )
            return null;

        return chGo.GetComponent<CCharacter>();
    }

   
    /// <summary>
    /// Only -1 is guarded; unlike GetOperatorForIdx, an index past the end throws.
    /// </summary>
    public static CCharacter GetCharForIdx( int idx )
    {
        if( s_Instance == null || idx == (int) -1 )
            return null;
        return s_Instance.m_Operators[ idx ];
    }


    // get cased name like "Marco Kremer"
    public static string GetFullNameForIdx( int idx )
    {       
        // The text key is built from the internal name, e.g. idx 1 gives
        // "OPERATOR_FULL_NAME_MARCO".
        return CText.GetText( "OPERATOR_FULL_NAME_" + GetIntNameForIdx( idx ) );
    }


    public static string GetOpSimpleNameForShortName( string shortName )
    {       
        // The short name is upper-cased first, so "marco" and "Marco" both give the key
        // "OPERATOR_SIMPLE_NAME_MARCO".
        return CText.GetText( "OPERATOR_SIMPLE_NAME_" + shortName.ToUpper() );
    }



    // get simple name like "Kremer"
    public static string GetSimpleNameForIdx( int idx )
    {
        return CText.GetText( "OPERATOR_SIMPLE_NAME_" + GetIntNameForIdx( idx ) );
    }

    
    // get cased name like "MarcoKremer" 
    public static string GetGivenCasedNameForIdx( int idx )
    {
        return CText.GetText( "OPERATOR_NAME_CASE_" + GetIntNameForIdx( idx ) );
    }

    /// <summary>
    /// idx counts only operators that are neither DEAD nor SLEEPING; incapacitated ones still
    /// count. Example: for the list [dead A, B, sleeping C, D], idx 0 gives B and idx 1 gives D.
    /// </summary>
    public static CCharacter GetActiveOperatorForIdx( int idx )
    {
        int cidx = 0;
        for ( int i = 0; i < s_Instance.m_Operators.Count; i++ )
        {
            if ( s_Instance.m_Operators[i].GetCurrState() != ECharStates.DEAD &&
                s_Instance.m_Operators[i].GetCurrState() != ECharStates.SLEEPING )
            {
                if ( idx == cidx )
                    return s_Instance.m_Operators[ i ];
                
                cidx++;
            }
        }
        return null;
    }
    
    /// <summary>
    /// The name is chosen by where the object's CCharacter sits in m_Operators. An object that is
    /// not an operator, including one with no CCharacter, gives "none".
    /// </summary>
    public static string GetNameForGO( GameObject go, bool use_internal_names = false )
    {
        CCharacter c = (CCharacter) go.GetComponent<CCharacter>();
        for (int i = 0; i < s_Instance.m_Operators.Count; i++)
        {
            if ( use_internal_names )
            {
                if ( s_Instance.m_Operators[i] == c )
                    return s_Instance.m_InternalTeamNames[i];
            }
            else
            {
                if ( s_Instance.m_Operators[i] == c )
                    return s_Instance.m_TeamNames[i];
            }
        }
        return "none";
    }
    
    
    // get portrait bitmap name of current selected character
    public static string GetActCharPortraitName()
    {   
        // Needs a selected operator; with an index of -1 the array access throws.
        return s_Instance.m_TeamPortraitBitmapNames[ s_Instance.m_ActiveOperatorIdx ];
    }
    
    
    //  get operator index for name
    public static int GetIdxForName( String name )
    {
        // Compares ignoring case against m_TeamNames, which hold localized display names once
        // StoreTeamNames has run. Returns -1 when nothing matches.
        for (int i= 0; i < s_Instance.m_TeamNames.Length; i++)
            if ( s_Instance.m_TeamNames[i].ToUpper() == name.ToUpper() )
                return i;
        return -1;
     }
  
   
    //  get operator index for character
    public static int GetIdxForChar( CCharacter chr )
    {
        for (int i= 0; i < s_Instance.m_Operators.Count; i++)
            if ( s_Instance.m_Operators[i] == chr )
                return i;
        return -1;
     }
  

   
    /**
	* convert internal name like "MARCO" to portrait bitmap name like "Marco" 
	*/
    public static String GetPortraitBitmapNameForSpeakerName( String name )
    {
        // Maps an internal name to the portrait name at the same array position. Case is ignored,
        // and an empty string comes back when nothing matches.
        for (int i= 0; i < s_Instance.m_InternalTeamNames.Length; i++)
            if ( s_Instance.m_InternalTeamNames[i].ToUpper() == name.ToUpper() )
                return s_Instance.m_TeamPortraitBitmapNames[i];
        return String.Empty;
    }
           
    
    public static String GetPortraitBitmapNameForIdx( int idx )
    {
        return s_Instance.m_TeamPortraitBitmapNames[ idx ];
    }
  

    public static int GetActiveCharIdx()
    {
        if( s_Instance == null )
            return -1;
        return s_Instance.m_ActiveOperatorIdx;
    }
    
    
    // return character state
    public static ECharStates GetActiveCharState()
    {
        return s_Instance.m_Operators[ s_Instance.m_ActiveOperatorIdx ].GetCharState();    
    }
    

    /// <summary>
    /// Returns silently for an index past the end. The NavMeshAgent is off while position and
    /// rotation are set, so it does not hold the character at its old spot; turning it back on
    /// places the agent at the new location.
    /// </summary>
    public static void SetOperatorLocation( int operatorIdx, Vector3 pos, Vector3 eulerRot )
    {
        CCharacter chr = GetOperatorForIdx( operatorIdx );
        if ( !chr )
            return;

        chr.GetMovementComponent().GetNavmeshAgent().enabled = false;
        chr.gameObject.transform.position = pos;
        chr.gameObject.transform.eulerAngles = eulerRot;
        chr.GetMovementComponent().GetNavmeshAgent().enabled = true;
    }


    /// <summary>
    /// Assumes the object has a CCharacter component.
    /// </summary>
    public static ECharType GetGOCharType( GameObject go )
    {
        CCharacter c = (CCharacter) go.GetComponent<CCharacter>();
        return c.GetCharDataComponent().GetCharType();        
    }


    /// <summary>
    /// Returns the first operator in list order that is neither DEAD nor INCAPACITATED, so a
    /// sleeping operator can be returned.
    /// </summary>
    public static CCharacter GetNonIncapacitatedOperatorChar()
    {
        for( int i = 0; i < s_Instance.m_Operators.Count; i++ )
        {
            if( GetOperatorForIdx( i ).GetCharState() != ECharStates.DEAD && 
                GetOperatorForIdx( i ).GetCharState() != ECharStates.INCAPACITATED )
            {
                return s_Instance.m_Operators[ i ];
            }
        }
        return null;
    }


    /// <summary>
    /// Refreshes the ring of every operator that is neither dead nor incapacitated. The return
    /// value is always null.
    /// </summary>
    public static CCharacter RefreshAllOperatorRings()
    {
        for( int i = 0; i < s_Instance.m_Operators.Count; i++ )
        {
            if( GetOperatorForIdx( i ).GetCharState() != ECharStates.DEAD 
                && GetOperatorForIdx( i ).GetCharState() != ECharStates.INCAPACITATED )
            {
                GetOperatorForIdx( i ).GetCharRing().Refresh( false, false );
            }
        }
        return null;
    }


    // check if current selected character is the one
    public static bool IsActiveChar( CCharacter character )
    {
        return s_Instance.m_ActiveOperatorIdx != -1 && GetActiveChar() == character;        
    }
    
    
    //-------------------------------------      
    
    

	// awake
	void Awake()
	{
        // Registers this component as the instance the static methods use; if several exist, the
        // last one to wake wins.
        s_Instance = this;        
	}
	

	// delayed start
	IEnumerator Start()
	{
        // Start runs as a coroutine so it can wait for the level. Non-playable levels end here
        // without gathering characters or selecting anyone.
        if ( !CLevelInit.IsPlayableLvl() )
            yield break; // no instances are expected to run in this case
     
        yield return new WaitForFixedUpdate(); // if any behaviour shall be initialized before instances, the script executing in FixedUpdate() must be enabled via executionOrder set to like 100

        // Characters must be stored before anything below runs: SetOperatorFaces and
        // SetActiveChar(0) both index m_Operators.
        StoreAllExistingCharacters();
        StoreTeamNames();
        
        while ( !CLevelInit.IsLevelReadyToRun() ) 
        {
            yield return new WaitForFixedUpdate(); // waiting until scene finished initializing (other scripts must be able to fetch instance from CCharacterManager instance)
        }

        // don't set to add objects before scene initialized (even when assigned to instances in editor view)
        SetOperatorFaces();
        // set active character to first one and refresh direction indicators
        // what also does character centering and such   
        SetActiveChar( 0, false );
        
    }
	
    
    //----------------------------------
    // Misc Functions
    //----------------------------------
    public static void StoreTeamNames()
    {
        // Replaces the placeholder display names with localized text. m_InternalTeamNames is left
        // alone, so the text keys built from it stay the same.
        s_Instance.m_TeamNames[ 0 ] = CText.GetText( "OPERATOR_NAME_IAN" );
        s_Instance.m_TeamNames[ 1 ] = CText.GetText( "OPERATOR_NAME_MARCO" );
        s_Instance.m_TeamNames[ 2 ] = CText.GetText( "OPERATOR_NAME_STAN" );
        s_Instance.m_TeamNames[ 3 ] = CText.GetText( "OPERATOR_NAME_DEREK" );
    }
    
    
    /// <summary>
    /// Turns the index into the operator's GameObject and uses the GameObject overload. With no
    /// operators, index 0 throws.
    /// </summary>
    public static void SetActiveChar( int char_idx, bool dont_center_cam = false )
    {
        SetActiveChar(s_Instance.m_Operators[char_idx].gameObject, dont_center_cam);
    }
     
    
    public static void SetActiveChar( GameObject char_gameobject, bool dont_center_cam = false )
    {
        // StartCoroutine runs the coroutine body up to its first yield at once.
        // m_ActiveOperatorIdx is therefore already changed when this returns, while the steps
        // after the camera wait finish in later frames.
        s_Instance._SetActiveCharYield( char_gameobject, dont_center_cam );
    }
   


	/// <summary>
	/// Gives the "Heads" child of each of the first four operators its own instantiated material,
	/// loaded by portrait name. Indices past the operator count are skipped. Example: index 0 loads
	/// ".../Armafinity_" plus "Ian".
	/// </summary>
	public void SetOperatorFaces()
	{
		GameObject head = null;
		for(int i=0;i<4;i++)
		{
			if (i > m_Operators.Count - 1) 
			{
				continue;
			}
			head = m_Operators[i].gameObject.transform.Find("Heads").gameObject;
			head.renderer.material = (Material)Material.Instantiate(Resources.Load("Prefabs/Characters/Materials/Armafinity_" + GetPortraitBitmapNameForIdx(i)));
		}
	}
    
    
    public static void WakeUpAllChars(ECharType type, bool focusCam = false)
    {
        // Static callers cannot start coroutines themselves, so the coroutine is started on the
        // instance.
        s_Instance.InitWakeUpAllCharsCor(type, focusCam);
    }
    
    
    private void InitWakeUpAllCharsCor(ECharType type, bool focusCam = false)
    {
        StartCoroutine(WakeUpAllCharsCor(type, focusCam));
    }
   
    
    /// <summary>
    /// When focusCam is set, camera focusing is marked on and buttons and touch controls are turned
    /// off for the whole run. The camera then pans to each sleeping character of the given type in
    /// turn, and each one wakes after the camera stops. Input is restored at the end.
    /// </summary>
    private IEnumerator WakeUpAllCharsCor(ECharType type, bool focusCam = false)
    {
        if (focusCam) 
        {
            CCameraManager.SetCameraIsFocusing(true);
            CInput.EnableNGUIButtons(false, false);
            CInput.EnableSceneTouchControls(false, false);
        }
        
        // Loops over an array copy, so changes to m_AllCharacters during the frame waits do not
        // break the loop.
        CCharacter[] chars = GetAllChars();
        foreach ( CCharacter chr in chars )
        {
            if (  chr.GetCurrState() == ECharStates.SLEEPING && 
                  chr.GetCharDataComponent().GetCharType() == type)
            {
                if (focusCam)
                {
                    CCameraManager.MoveStrategyCamera(chr.transform.position);
                    while (CCameraManager.GetStrategyCamera().IsMoving())    
                        yield return 0;
                    // Like yield return 0 above, yielding a float just resumes on the next frame.
                    yield return 1f;
                }
                        
                chr.WakeUpChar();  
            }
        }
        
        if (focusCam)
        {
            CCameraManager.SetCameraIsFocusing(false);
            CInput.EnableNGUIButtons(true, false);
            CInput.EnableSceneTouchControls(true, false);
        }
        
        yield break;
    }
   
    
   
    /// <summary>
    /// Counts members not in the DEAD state, so sleeping and incapacitated characters count. An
    /// unhandled type returns -1.
    /// </summary>
    public static int GetLivingCharsCount(ECharType chartype)
    {
        int ret = 0;
        List<CCharacter> characters;
        switch (chartype)
        {
            case ECharType.TERRORIST:
                characters = s_Instance.m_Terrorists;
                break;
            case ECharType.OPERATOR:
                characters = s_Instance.m_Operators;
                break;
            case ECharType.CIVILIAN:
                characters = s_Instance.m_Civilians;
                break;
            default:
                return -1;
        }
        foreach (CCharacter chr in characters)
        {
            if (chr.GetStateManagerComponent().GetCharState() != ECharStates.DEAD)
                ret++;
        }
        return ret;
    }
    

    //---------------------------------
    public static void DecreaseIsShakenCounters() 
    { 
        // Every stored character's counter is lowered, dead ones included.
        List<CCharacter> aChars = GetAllCharsList();
        foreach ( CCharacter c in aChars )
        {
            c.GetStateManagerComponent().DecreaseIsShakenCounter();      
        }
    }
   

   
    /// <summary>
    /// Chooses who acts first this turn. With no earlier selection, the first selectable operator
    /// is used. Otherwise the last operator is kept if it is not incapacitated and still near the
    /// screen centre. Failing that, the operator nearest the screen centre is chosen, and the first
    /// selectable operator is the final fallback.
    /// </summary>
    public static void SelectOperatorForNextTurn()
    {
        // no operator prev. selected
        if ( s_Instance.m_LastActiveOperatorIdx == -1 )
        {    
            SelectFirstActiveOp();
            return;
        }

        // this operator should be active for next turn (has AP etc.)
        CCharacter lastActiveOp = GetCharForIdx( s_Instance.m_LastActiveOperatorIdx );
        if ( lastActiveOp.GetCharState() != ECharStates.INCAPACITATED
            && CCameraManager.GetStrategyCamera().IsPointNearScreenCenter( lastActiveOp.transform.position ) )
        {
            SetActiveChar( s_Instance.m_LastActiveOperatorIdx );
        }
        // get closes operator
        else
        {
            // Starting at Single.MaxValue makes the first candidate's distance always win the
            // first comparison.
            float minDist = Single.MaxValue;
            int minDistIdx = -1;
            for ( int i = 0; i < GetOperatorCount(); i++ )
            {
                CCharacter op = GetOperatorsList()[ i ];
                if( op.GetCharState() == ECharStates.INCAPACITATED || op.GetCharState() == ECharStates.SLEEPING )
                    continue;
                    
                float tmpDist = CCameraManager.GetStrategyCamera().GetScreenDistanceFromCenter( op.transform.position );
                if ( tmpDist < minDist )
                {
                    minDist = tmpDist;
                    minDistIdx = i;
                }
            }        
            if ( minDistIdx != (int) -1 )
            {
                SetActiveChar( minDistIdx );       
            } else
            {
                SelectFirstActiveOp();   
            }
        }
    }
    
   
    /// <summary>
    /// Scans from index 0 without skipping the current operator and skipping operators with no AP.
    /// Nothing changes when no operator qualifies.
    /// </summary>
    public static void SelectFirstActiveOp()
    {
        int idx = GetNextActiveOperatorIdx( true, true );
        if ( idx != -1 )
        {
            SetActiveChar( idx );
        }
    }
   
   
    private void SelectNextOperatorDelayed( float delay, bool getPrev = false )
    {
        StartCoroutine( SelectNextOperatorDelayedCor( delay, getPrev ) );
    }
    
    
    /// <summary>
    /// Remembers the selection, waits for the delay and for camera focusing to end, and then moves
    /// on only if the selection is unchanged. Example: if the player picks another operator during
    /// the wait, nothing happens.
    /// </summary>
    private IEnumerator SelectNextOperatorDelayedCor( float delay, bool getPrev = false )
    {
        int initOpIdx = GetActiveCharIdx();
        yield return new WaitForSeconds( delay );
        
        while ( CCameraManager.IsCameraFocusing() )
            yield return 0;
        
        if ( GetActiveCharIdx() == initOpIdx )
            SelectNextOperator( 0f, getPrev );    
    }
   
   
    /// <summary>
    /// A positive delay goes through the coroutine, which calls back with a delay of 0, so it does
    /// not delay a second time.
    /// </summary>
    public static void SelectNextOperator( float delay = 0, bool getPrev = false )
    {
        if ( delay > 0 )
        {
          s_Instance.SelectNextOperatorDelayed( delay, getPrev );
          return;
        }

        // get next idx
        int idx = getPrev? GetPrevActiveOperatorIdx( true ) : GetNextActiveOperatorIdx( true );
        if ( idx != -1 )
        {
            SetActiveChar( idx );
        }
        else // end turn if no one more want to act
        {
            // The turn ends only when no other operator is selectable and the current one has 0
            // AP. GetActiveCharAP needs a selected operator.
            if ( GetActiveCharAP() == 0 )
                CTurnManager.EndTurn( false, 0  );
        }
    }
    
   
    // returns index of next active operator, but does not select it    
    public static int GetNextActiveOperatorIdx( bool ignoreZeroAPOPs = true, bool startFromFirst = false )
    {
        // Scans the list as a ring, starting after the current operator. Example with four
        // operators and index 2 selected: it checks 3, 0, 1, then 2, but the current operator is
        // rejected. With startFromFirst, the scan starts at -1, so it checks 0 to 3 and the
        // current operator may be returned.
        int numOperators = s_Instance.m_Operators.Count;
        int curr_idx = s_Instance.m_ActiveOperatorIdx;
        int startIdx = 0;
        
        if ( startFromFirst )
            curr_idx = -1;
           
        for( startIdx = 0; startIdx < numOperators; startIdx++ )
        {
            // Wraps from the last index back to 0.
            if (curr_idx + 1 == s_Instance.m_Operators.Count)
                curr_idx = 0;
            else
                curr_idx++;
            
            if ( OperatorSelectable( curr_idx, !startFromFirst, ignoreZeroAPOPs ) )
            {
                return curr_idx;
            }
        }
        return -1;
    }
    
   
    /// <summary>
    /// Scans backwards as a ring. Example with four operators and index 0 selected: it checks 3, 2,
    /// 1, 0. The current operator is always rejected, so -1 comes back when it is the only one that
    /// qualifies.
    /// </summary>
    public static int GetPrevActiveOperatorIdx( bool ignoreZeroAPOPs = true )
    {
        int numOperators = s_Instance.m_Operators.Count;
        int curr_idx = s_Instance.m_ActiveOperatorIdx;
        
        for(int i=0; i<numOperators; i++)
        {
            if (curr_idx - 1 < 0)
                curr_idx = s_Instance.m_Operators.Count-1;
            else
                curr_idx--;
            
            if ( OperatorSelectable( curr_idx, true, ignoreZeroAPOPs ) )
            {
                return curr_idx;
            }
        }
        return -1;
    } 
    
   
   
    /// <summary>
    /// An operator is selectable when it is awake, alive and not incapacitated, and has AP left
    /// unless ignoreZeroAPOPs is false. The current operator is rejected only when ignoreCurrentOp
    /// is true.
    /// </summary>
    private static bool OperatorSelectable( int idx, bool ignoreCurrentOp = true, bool ignoreZeroAPOPs = true )
    {
        if ( ignoreCurrentOp && idx == s_Instance.m_ActiveOperatorIdx )
            return false;
        
        int ap = s_Instance.m_Operators[idx].GetCharDataComponent().GetCurrAP();

        ECharStates state = s_Instance.m_Operators[idx].GetCurrState();
        if (state == ECharStates.SLEEPING || state == ECharStates.DEAD || state == ECharStates.INCAPACITATED)
            return false;
        if(ap <= 0 && ignoreZeroAPOPs)
            return false;
        

        return true;        
    }

/*
 * sets last active operator selected or first active operator selected
 */
    public static void ReselectActiveChar( bool selectFirstActOp = true )
    {
        // By default goes to the first selectable operator. Otherwise it restores the index saved
        // by DeselectActiveChar, if there is one.
        if (selectFirstActOp)
            SelectFirstActiveOp();
        else if ( s_Instance.m_LastActiveOperatorIdx != -1 )
            SetActiveChar(s_Instance.m_LastActiveOperatorIdx);
    }
   
   
    /// <summary>
    /// Counts operators that are alive, awake, not incapacitated and have more than 0 AP.
    /// </summary>
    public static int GetOperatorsWithAPCount()
    {
        int opCount = 0;
        for (int i = 0; i < s_Instance.m_Operators.Count; i++)
        {
            if ( GetOperatorForIdx( i ).GetCharState() != ECharStates.DEAD &&
                    GetOperatorForIdx( i ).GetCharState() != ECharStates.INCAPACITATED &&
                    GetOperatorForIdx( i ).GetCharState() != ECharStates.SLEEPING &&
                    GetOperatorForIdx( i ).GetCharDataComponent().GetCurrAP() > 0 )
            {
                opCount++;
            }
        }
        return opCount;
    }
    
    
    public static void DeselectActiveChar()
    {
        // Saves the index but leaves m_ActiveOperatorIdx as it is, so GetActiveChar still returns
        // this operator; only the selection rings are turned off.
        s_Instance.m_LastActiveOperatorIdx = s_Instance.m_ActiveOperatorIdx;
        EnableActiveCharSelRing(false);
    }
    
    
    private void _SetActiveCharYield( GameObject char_gameobject, bool dont_center_cam = false )
    {
        StartCoroutine( SetActiveCharYield( char_gameobject, dont_center_cam ) );
    }
    
    
    /// <summary>
    /// Runs the whole selection switch. First it closes everything tied to the old selection, then
    /// sets the new index. If the operator really changed, it moves the camera, fixes roof
    /// visibility, navmesh agents, cached transforms and HUD. It then waits for the camera and
    /// turns walk range, detection and input back on.
    /// </summary>
    private IEnumerator SetActiveCharYield( GameObject char_gameobject, bool dont_center_cam = false )
    {
        int  new_char_idx;
        int  prev_char_idx ;
        CCharacter prev_chr = null;
        bool refreshCharSelRing = false;
        
        // deactivate enemy detection
        if ( !CTurnManager.IsTurnInterrupted() )
            CCharSenses.SetEnemyDetectionActive( false );
        // The destination ghost, enemy panel, active-character panel and spot selection are closed
        // before switching, so none of them stays bound to the previous operator.
        if ( CCharDestGhost.GhostActive() )
            CCharDestGhost.ShowGhost( false, Vector2.zero );
        if ( CGUIEnemyPanel.IsPanelVisible() )
        {    
            CGUIEnemyPanel.ToggleEnemyCharPanel( false, null );
        }
        
        if ( CGUIActCharPanel.IsPanelVisible() )
        {
            CGUIActCharPanel.ToggleActiveCharPanel( false, 0 );
        }
        
        if ( CLevelSpotSelection.IsActive() )
        {
            CGUICtrlHints.HideCtrlHint( );
            CLevelSpotSelection.Deactivate( false );
        }
            
        // Clears any enemy selection and its ring; the index still refers to the old operator at
        // this point.
        SetSelectedEnemy( null );
        
        // A GameObject that is not an operator gives -1. The comparison below decides between a
        // full switch and only re-centering the camera.
        new_char_idx  = GetOperatorIdxForGO( char_gameobject );
        prev_char_idx = m_ActiveOperatorIdx;
                     
        // only update if we change character
        if ( new_char_idx != prev_char_idx )
        {
            // The index is set first because every later step reads the new operator through
            // GetActiveChar.
            m_ActiveOperatorIdx = new_char_idx;
            refreshCharSelRing = true;
            // Stops the camera's focus-list coroutine so it does not fight the centering below.
            CCameraManager.StopCamFocusListCor();

            // if another char was selected before (center camera on selected character)
            if ( prev_char_idx != (int) -1 )
            {
                // The previous operator's walk range is hidden only outside an interrupted turn,
                // which matches how it is shown again further down.
                prev_chr =  GetOperatorForIdx( prev_char_idx );
				if (!CTurnManager.IsTurnInterrupted())
                	CCharWalkRange.Hide(prev_chr);

                // Stop input, since otherwise we have do some time consuming updates below
                CInput.EnableNGUIButtons( false );
                // Buttons stay disabled until the camera has arrived and the coroutine turns them
                // back on.
                CGUIHUD.RefreshNextCharButtVisibility();
                if (!dont_center_cam) 
                {
                    CCameraManager.GetStrategyCamera().CenterTo( GetActiveCharGO().transform.position );
                }
            }
            // first selected character
			else
			{
				// The very first selection turns the strategy camera on at the operator instead of
				// centering an already active camera.
				CCameraManager.ActivateStrategyCamera(true, GetActiveCharGO().transform.position);
			}

            GetActiveChar().RefreshCharConditions( );

            // make prev char's roof ghost.
            // Don't set ghost mode if prev char is on the same outdoor roof as act char.
            if ( prev_chr && prev_chr.GetMovementComponent().GetRoofCharStandsUnder() != null 
                && prev_chr.GetMovementComponent().GetRoofCharStandsUnder() != GetActiveChar().GetMovementComponent().GetRoofCharStandsUnder() )
            {
                 // unless the act char's own hiddenRoof is that very roof, apply ghostmode
                 if ( !GetActiveChar().GetHasHiddenRoof() || GetActiveChar().GetHiddenRoof() != prev_chr.GetMovementComponent().GetRoofCharStandsUnder() )
                     prev_chr.SetCharacterVisualMode( ECharVisualMode.GHOST, true );
            }
                
                
            // actChar is on his hidden roof and also every char under there should be normal too
            if ( GetActiveChar().GetHasHiddenRoof() ) 
            {
                // Shows characters under the active operator's hidden roof normally, so the
                // operator does not see them as ghosts.
                SetNormalVisModeToCharsUnderRoof( GetActiveChar().GetHiddenRoof() );
            }
                
            // only one char visible per roof at once
            if ( prev_chr ) 
            {
                // The previous operator shows again the objects it had hidden, and its navmesh
                // agent is turned off. After that, only the newly selected operator's agent,
                // turned on below, stays enabled.
                CCharacter.ShowGOsHiddenByChar( true, prev_chr );
                prev_chr.GetMovementComponent().GetNavmeshAgent().enabled = false;
            }
            CCharacter.ShowGOsHiddenByChar( false, GetActiveChar() );
            
            GetActiveChar().SetCharacterVisualMode( ECharVisualMode.NORMAL );
            
            // Sets up the new operator's weapon conditions.
            SetActiveCharConditions();
                                    
            // These bone paths are relative to the character rig; Transform.Find gives null if the
            // rig uses other names.
            s_ActiveCharSpineTransform = GetActiveChar().gameObject.transform.Find( "Hips/Spine" );
            s_ActiveCharHeadTransform = GetActiveChar().gameObject.transform.Find( "Hips/Spine/Spine1/Spine2/Neck/Head" );
            s_ActiveCharTransform = GetActiveChar().gameObject.transform;
            
            GetActiveChar().GetMovementComponent().GetNavmeshAgent().enabled = true; 
            
            // The camera mode follows whether the new operator stands under a roof: INDOOR under
            // one, OUTDOOR otherwise.
            CGUIHUD.RefreshOperatorButtons( true );
            if ( GetActiveChar().GetMovementComponent().GetRoofCharStandsUnder() )
                CCameraManager.GetStrategyCamera().SwitchCameraMode( ECameraStrategyMode.INDOOR );
            else
                CCameraManager.GetStrategyCamera().SwitchCameraMode( ECameraStrategyMode.OUTDOOR );
        }
        else
        {
            // Reselecting the same operator only re-centers the camera; panels were still closed
            // above.
            CCameraManager.GetStrategyCamera().CenterTo( GetActiveCharGO().transform.position );
        }
   
		//show inv of active op, or hide the inv, if there is no active op (in case all operators are dead)
		CGUIHUDInvItems.ShowOperatorInv(new_char_idx);
        
        // warn if we are out of ammo
        if ( !GetActiveChar().GetWeaponManagerComponent().HasAmmo() )
            CGUIFlyOutText.CreateFlyOutText( GetActiveChar(), CText.GetText( "ACTION_OUT_OF_AMMO" ), CGUIFlyOutText.EFlyOutTextType.WARNING, 1 );
        
                 
                                                      
        // wait for camera to get in position for next char   
        while ( CCameraManager.GetStrategyCamera().IsMoving() )
            yield return 0;                                                      

		// Runs only after the camera has stopped, so the interaction icons match the operator's
		// final framing.
		CCharToCharInteraction.RefreshInteractIconsOnCharsNearActChar();
       
        // show walk range again
        if ( !CTurnManager.IsTurnInterrupted() )
            CCharWalkRange.Show(GetActiveChar());

        // enable enemy detection again
        if ( !CTurnManager.IsTurnInterrupted() )
            CCharSenses.SetEnemyDetectionActive( true );
            
        // refresh char fow senses
        GetActiveChar().GetSensesComponent().UpdateAwareOf( true );
                        
         // re enable UI inp
        CInput.EnableNGUIButtons( true );
        // Input and the end-turn button come back only here, after the camera wait.
        CGUIEndTurn.ShowEndTurnButton( true );

        ShowCharacterSelectParticle();
        
        // The selection ring is turned on only after a real change of operator; reselecting the
        // same one leaves the rings as they are.
        if ( refreshCharSelRing )
            EnableActiveCharSelRing( true );
       
        yield break;
    }
   
   
    /// <summary>
    /// Switches off the tracked ring and every operator ring, then, if asked, records the active
    /// operator's ring. All rings get the same Refresh argument; what differs is only which ring
    /// s_ActiveCharSelRing holds afterwards.
    /// </summary>
    public static void EnableActiveCharSelRing( bool enable )
    {
        // disable all selection rings first
        if ( s_ActiveCharSelRing )
            s_ActiveCharSelRing.Refresh(( false ));
        s_ActiveCharSelRing = null;
        
       
        foreach ( CCharacter op in s_Instance.m_Operators )
        {
            op.GetCharRing().Refresh( false );
        }
        
        // then enable active char sel ring if called that way
        if ( enable )
        {
            s_ActiveCharSelRing = GetActiveChar().GetCharRing();
            s_ActiveCharSelRing.Refresh( false );
        }
    }
    
    
    /// <summary>
    /// When enable is true, enemy must not be null.
    /// </summary>
    public static void EnableEnemySelRing( bool enable, CCharacter enemy = null )
    {
        // disable all selection rings    
        if ( s_ActiveEnemySelRing )
            s_ActiveEnemySelRing.Refresh( false );
        s_ActiveEnemySelRing = null;
        
        // then enable active char sel ring if called that way
        if ( enable )
        {        
            s_ActiveEnemySelRing = enemy.GetCharRing();
            s_ActiveEnemySelRing.Refresh( false );
        }
    }
    
    /// <summary>
    /// Sets every live, awake character standing under the given roof to NORMAL.
    /// </summary>
    public static void SetNormalVisModeToCharsUnderRoof( GameObject roof )
    {
        // set visual mode of chars under this roof to normal
        CCharacter[] chars = GetAllChars();
        foreach ( CCharacter chr in chars )
        {
            // The roof test keeps a null roof from matching every character that stands under no
            // roof.
            if ( chr.GetMovementComponent().GetRoofCharStandsUnder() == roof && roof )
            {
                if ( chr.GetCharState() != ECharStates.DEAD && chr.GetCharState() != ECharStates.SLEEPING)
                    chr.SetCharacterVisualMode( ECharVisualMode.NORMAL );
            }
        }
    }
    
    
    public static void EnableEnemySelRingRender( bool enable )
    {
        if ( !s_EnemySelRing )
            return;
        s_EnemySelRing.renderer.enabled =  enable;
    }


    public  void SetActiveCharConditions()
    {
        CCharacter ac = GetActiveChar();
        ac.GetWeaponManagerComponent().SetWeaponConditions();    
    }
   
   
    public static bool EnemiesAreIgnorant()
    {
        // Release builds always report false, whatever the flag holds.
        if ( !Debug.isDebugBuild )
            return false;
        return s_DbgEnemiesAreIgnorant;
    }
   
    public static void SetEnemiesAreIgnorant( bool state )
    {
        s_DbgEnemiesAreIgnorant = state;
    }


    /// <summary>
    /// Guards only the upper end: with four operators, idx 4 gives 4 &lt; 5 and returns null.
    /// </summary>
    public static CCharacter GetOperatorForIdx( int idx )
    {
        if ( s_Instance == null )
            return null;
        if ( s_Instance.m_Operators.Count < idx+1 )
            return null;
        return s_Instance.m_Operators[ idx ];
    }


    /// <summary>
    /// char_idx indexes the four-entry color array, so it must be 0 to 3.
    /// </summary>
    public static Color GetOperatorColor( int char_idx )
    {
        return s_Instance.m_OperatorColors[ char_idx ];
    }

	public static string GetActiveCharName()
	{
		return s_Instance.m_TeamNames[s_Instance.m_ActiveOperatorIdx];
	}

    public static string GetActiveCharNameColored()
    {
        // The color prefix comes from CTools, and "[-]" is NGUI markup that ends the color run, so
        // the name alone is tinted.
        return CTools.GetColorStringForColor( GetOperatorColor( s_Instance.m_ActiveOperatorIdx ) ) + s_Instance.m_TeamNames[ s_Instance.m_ActiveOperatorIdx ] + "[-]";
    }

    public static string GetCharNameColored( int char_idx )
    {
        return CTools.GetColorStringForColor( GetOperatorColor( char_idx ) ) + s_Instance.m_TeamNames[ char_idx ] + "[-]";
    }

    /// <summary>
    /// Matches on the GameObject itself and returns its list index, or -1 when it is not an
    /// operator.
    /// </summary>
    public static int GetOperatorIdxForGO( GameObject char_obj )
    {
        for (int i = 0; i < s_Instance.m_Operators.Count; i++)
        {
            if( s_Instance.m_Operators[i].gameObject == char_obj )
                return i;
        }
        return -1;
    }


    /// <summary>
    /// Checks only the upper bound.
    /// </summary>
    public static bool IsOperatorValid( int member_idx )
    {
        return member_idx < s_Instance.m_Operators.Count;            
    }
    
    
    /// <summary>
    /// Clears the list, then fills it from active objects with the tag, each marked with its own
    /// type and its enemy's type. Objects without a CCharacter and duplicates are skipped.
    /// </summary>
    private static void GetExistingCharacters( String tag, ECharType chartype, ECharType enemy_chartype, List<CCharacter> lst )
    {
        lst.Clear();
        
        GameObject[] objs = GameObject.FindGameObjectsWithTag( tag );
        if ( objs != null )
        {
            // Sorting by name makes the order stable: the operator whose GameObject name sorts
            // first gets index 0, and with it the first name, portrait and color.
            Array.Sort( objs, delegate( GameObject go1, GameObject go2 )
                        {
                            return go1.name.CompareTo( go2.name ); 
                        } );
            foreach ( GameObject o in objs )
            {
                CCharacter character_script = o.GetComponent<CCharacter>();
                if ( character_script && !lst.Contains( character_script ) )
                {
                    character_script.GetCharDataComponent().SetCharType( chartype );
                    character_script.GetCharDataComponent().SetEnemyCharType( enemy_chartype );
                    lst.Add( character_script );
                }
            }    
        }
    }
    
      
    // store all existing interactable characters
    public static void StoreAllExistingCharacters( bool refresh_terrorists_only = false )
    {
        // get list of all existing terroristst
        GetExistingCharacters( "CharacterTerrorist", ECharType.TERRORIST, ECharType.OPERATOR, s_Instance.m_Terrorists );
         
        // only store once in level, since they never go away (key them at top of hierarchy (-> eg. under roof&wall tags, so they get hidden if player is indoors)
        if( !refresh_terrorists_only )
        {
            // Terrorists are collected on every call; operators and civilians only when
            // refresh_terrorists_only is false. Civilians get OPERATOR as their enemy type.
            GetExistingCharacters( "CharacterOperator",  ECharType.OPERATOR,  ECharType.TERRORIST, s_Instance.m_Operators );
            GetExistingCharacters( "CharacterCivilian",  ECharType.CIVILIAN,  ECharType.OPERATOR,  s_Instance.m_Civilians );
        }
      
        // The list is replaced, not cleared, so a list taken earlier from GetAllCharsList keeps
        // the old members.
        s_Instance.m_AllCharacters = new List<CCharacter>((CCharacter[]) Object.FindObjectsOfType(typeof(CCharacter)) );
        s_CharactersStored = true;
    }
    
    public static void RefreshTerroristList()
    {
        GetExistingCharacters( "CharacterTerrorist", ECharType.TERRORIST, ECharType.OPERATOR, s_Instance.m_Terrorists );  
    }
    
    
    /// <summary>
    /// Hit-zone colliders are on unless told otherwise, while the ragdoll setting must be given.
    /// </summary>
    public static void ToggleCharColliders( CCharacter character, bool ragdoll_coll_state, bool hit_zone_state = true )
    {
        character.ToggleRagdollBasedColliders( ragdoll_coll_state );
        character.ToggleHitZoneBasedColliders( hit_zone_state );
    }

    
    /// <summary>
    /// Passes a shot to the AI of every character of the given side, except the shooter and
    /// sleeping characters.
    /// </summary>
    public static void NotifyCharactersAboutShooting( ECharType charsType, CCharacter sourceChar, CCharacter targetChar, bool silencer = false )
    {
        List<CCharacter> charList = null;
        
        switch ( charsType )
        {
            case ECharType.OPERATOR:
                charList = GetOperatorsList();
                break;
            case ECharType.TERRORIST:
                charList = GetTerroristsList();
                break;
            case ECharType.CIVILIAN:
                charList = GetCiviliansList();
                break;
        }

        foreach ( CCharacter chr in charList )
        {            
            if ( chr == sourceChar || chr.GetCharState() == ECharStates.SLEEPING )
                continue;
            chr.GetAIComponent().NotifyAboutShooting( sourceChar, targetChar, silencer );
        }    
    }
    

    /// <summary>
    /// Unlike the shooting notice, every member of the side is told, sleeping ones included.
    /// </summary>
    public static void NotifyCharactersAboutExplosion( ECharType charsType, Vector3 sourcePos )
    {
        List<CCharacter> charList = null;
        
        switch ( charsType )
        {
            case ECharType.OPERATOR:
                charList = GetOperatorsList();
                break;
            case ECharType.TERRORIST:
                charList = GetTerroristsList();
                break;
            case ECharType.CIVILIAN:
                charList = GetCiviliansList();
                break;
        }
        
        foreach ( CCharacter chr in charList )
        {            
            chr.GetAIComponent().NotifyAboutExplosion( sourcePos );
        }   
    }
    
    
    public static void UpdateTerroristsGfxVisibilityForAll()
    {
        foreach ( CCharacter  operatorChar in GetOperatorsList() )
        {
            UpdateTerroristsGfxVisibility( operatorChar );
        }
    }
    
    
    public static void RemoveTerroristFromGlobVis( CCharacter terrorist )
    {
        s_Instance.m_PlayerGlobalVisibility.Remove( terrorist );
    }
    
    
    public static void RemoveTerroristFromCharList( CCharacter terrorist )
    {
        s_Instance.m_Terrorists.Remove( terrorist );
    }
    
    
    /// <summary>
    /// Decides for each terrorist in the player dictionary what it looks like. Destroyed or
    /// force-hidden ones are skipped and sleeping ones are left alone; dead ones turn NORMAL. One
    /// seen this turn is NORMAL during the player's action; otherwise it is NORMAL only if some
    /// operator's senses still see it. One not seen this turn turns INVISIBLE once the player's
    /// action is over, and stays as it is during it.
    /// </summary>
    public static void UpdateTerroristsGfxVisibility( CCharacter operatorChar )
    {
        ETurnState turnState = CTurnManager.GetCurrState();
        // Both states count as the player acting: a player action underway or one being awaited.
        bool plrActionInProc = ( turnState == ETurnState.PLR_ACTION_UNDERWAY 
                                 || turnState == ETurnState.WAITING_FOR_PLR_ACTION );
        
        List<CCharacter> operators = GetOperatorsList();

        foreach ( KeyValuePair<CCharacter, TCharacterVisGlobal> entry in s_Instance.m_PlayerGlobalVisibility )
        {
            if( entry.Key                                   &&    // terrorist is not dead (may happen, since global visibility is only updated, when referenced characters pass visibility check
                ( entry.Key.GetForcedVisMode() == ECharVisualMode.NONE ) )  // terrosist is not forced invisible     
            {
                if( entry.Key.GetCurrState() == ECharStates.SLEEPING )      // currently sleeping terrorist -> do nothing
                    continue;
                 
                if( entry.Key.GetCharState() == ECharStates.DEAD  )         // terrorist just died during this turn -> visually toggle
                {
                    entry.Key.SetCharacterVisualMode( ECharVisualMode.NORMAL );
                }
                else if ( entry.Value.LastTurnSeen == CTurnManager.GetCurrentTurn() ) // terrorist currently visible (for this turn)
                {
                    if ( plrActionInProc )   // reveal all visible enemies during Plr Action
                    {
                        entry.Key.SetCharacterVisualMode( ECharVisualMode.NORMAL );
                    }
                    else // hide all out of currently visible characters FoV for ENM Action (unless any(!) plr character still sees this target)
                    {
                        bool visibleByAnyOperator = false;
                        for ( int i_op = 0; i_op < operators.Count; i_op++ )
                        {
                            if ( operators[ i_op ].GetSensesComponent().CanSeeEnemy( entry.Key ) ) 
                            {
                                visibleByAnyOperator = true;
                                break;
                            }
                        }
                        if ( visibleByAnyOperator )
                            entry.Key.SetCharacterVisualMode( ECharVisualMode.NORMAL );
                        else
                            entry.Key.SetCharacterVisualMode( ECharVisualMode.INVISIBLE );
                    }
                }
                else if ( !plrActionInProc ) // hide out of current FoV characters, as soon as Plr Action is done
                {
                    entry.Key.SetCharacterVisualMode( ECharVisualMode.INVISIBLE );
                }
            }
        }
    }
    
    
    public static CCharacterVisDictionaryGlobal GetComputersGlobalVisibility()
    {
        return s_Instance.m_OpponentGlobalVisibility;
    }
    
    
    public static CCharacterVisDictionaryGlobal GetPlayerGlobalVisibility()
    {
        return s_Instance.m_PlayerGlobalVisibility;
    }
    
    
    /// <summary>
    /// Every terrorist the player has tracked is made invisible before both dictionaries are
    /// emptied.
    /// </summary>
    public static void ClearGlobalVisibilities()
    {
        foreach ( KeyValuePair<CCharacter, TCharacterVisGlobal> entry in s_Instance.m_PlayerGlobalVisibility )
        {
            entry.Key.SetCharacterVisualMode( ECharVisualMode.INVISIBLE );
        }
        s_Instance.m_OpponentGlobalVisibility.Clear();
        s_Instance.m_PlayerGlobalVisibility.Clear();
    }
    

    // Characters are always checked from vision point of the same type (-> old & outdated)
    // Player vision and Opponent vision being calculated simultanously -> derangement / not thread safe
    // Also more robust, since top level dictionary is filled fresh every turn, only sub item list is updated
    public static void GetVisibilityOfCharacter( CCharacter chr, ECharType type, out CCharacterVisDictionaryLocal visible )
    {
        // Builds a fresh local list on each call. An observer that is dead, sleeping,
        // incapacitated or passive returns it empty and does not touch the global dictionaries.
        visible = new CCharacterVisDictionaryLocal();
        
        if ( chr.GetCurrState() == ECharStates.DEAD
             || chr.GetCurrState() == ECharStates.SLEEPING
             || chr.GetCurrState() == ECharStates.INCAPACITATED
             || chr.GetCurrState() == ECharStates.PASSIVE )
             return;

        CCharSenses     senses = chr.GetAIComponent().GetSenses();
        CCharMovement   movement = chr.GetMovementComponent();

        CCharacterVisDictionaryGlobal   globalVisibility = null;
        List<CCharacter>                chars= null;

        // type is the target side. Terrorist targets update the player dictionary and operator
        // targets update the opponent one. Civilian targets get no dictionary, so they only end up
        // in the local list.
        switch ( type )
        {
            case ECharType.TERRORIST:
                chars = s_Instance.m_Terrorists;
                globalVisibility = s_Instance.m_PlayerGlobalVisibility;
                break;
            case ECharType.OPERATOR:
                chars= s_Instance.m_Operators;
                globalVisibility = s_Instance.m_OpponentGlobalVisibility;
                break;
            case ECharType.CIVILIAN:
                chars = s_Instance.m_Civilians;
                break;
            default:
                return;
        }

        Vector3 pos1 = chr.GetTransform().position;
        // Only yaw is kept, so the observer's pitch and roll do not change its view cone.
        Quaternion rot1 = Quaternion.Euler(0, chr.GetTransform().eulerAngles.y, 0);

        float fov_cone_angle = senses.GetFOVSpotAngle();
        float fov_max_dist_sqr = senses.GetMaxSpotDistSqr();

        // Compute the visibility details for each character
        foreach (CCharacter item in chars)
        {
            // Don't do vis checks with myself
            if (item == chr || (!item))
                continue;

            // Dead, sleeping and passive targets are skipped, but incapacitated ones are still
            // checked.
            if ( item.GetCurrState() == ECharStates.DEAD
                || item.GetCurrState() == ECharStates.SLEEPING
                || item.GetCurrState() == ECharStates.PASSIVE )
                continue;

            if ( item.GetTransform() == null )
                Debug.Log(" tr "+item.GetTransform()+" "+type+" "+chr);

            // Compute vector distance between char and item
            Vector3 pos2 = item.GetTransform().position;
            Vector3 dist = pos2 - pos1;
            // Height is removed, so range and angle are measured on the ground plane.
            dist.y = 0;

            // A target at the same ground spot is skipped; LookRotation of a zero vector is not
            // valid.
            if ( dist == Vector3.zero )
                continue;

            // Compute (squared) distance
            float sqr_Distance = dist.sqrMagnitude;
            // This test is true when one character stands on the roof the other stands under. One
            // above and one beneath a roof never see each other.
            CCharMovement mv2 = item.GetMovementComponent();
            
            // characters on the same roof can't see eachoter (no idea why, but says requirement)
            bool onSameRoof =  (movement.GetRoofCharStandsOn() != null &&    movement.GetRoofCharStandsOn() == mv2.GetRoofCharStandsUnder())
                ||  (movement.GetRoofCharStandsUnder() != null &&  mv2.GetRoofCharStandsOn() == movement.GetRoofCharStandsUnder());
            bool spotted = false;
           
            // Comparing squares avoids a square root: a spot distance of 20 gives 400, so a target
            // 19 units away (361) is in range.
            if ( sqr_Distance < fov_max_dist_sqr && ( !onSameRoof ))
            {
                // Get Angle between two chars
                Quaternion rot2 = Quaternion.LookRotation(dist);
                // Quaternion.Angle gives 0 to 180 degrees off the facing direction, so the cone
                // value works as a half-angle: 60 admits targets up to 60 degrees to either side.
                // An aware observer, or any observer checking terrorist targets, skips the cone.
                float angle = Quaternion.Angle(rot1, rot2);

               // if char is aware of enemy he can see him in 360 degrees
                if ( angle < fov_cone_angle 
                    || chr.GetAIComponent().IsAwareOfEnemy() 
                    || type == ECharType.TERRORIST ) // "terrorist shall have a full spot angle"
                {
		            // Is Character 1 facing Character 2?
				    bool optF2 = senses.CheckOpponentHeadVisibility(item);
                    // The head must be visible. After that, a visible chest or an observer already
                    // aware of enemies is enough to count as spotted.
                    if (optF2) 
    				{
                        // Angle is in char's spot angle, check for line of sight
                        bool high = senses.CheckOpponentChestVisibility(item);
                        if ( (chr.IsAwareOfEnemy() || high )  ) 
                        {
                            // CoverQuality is 0 when the chest is visible and 0.5 when only the
                            // head is, which can only happen for an aware observer. LastTurnSeen
                            // marks the entry for this turn.
                            spotted = true;
                            TCharacterVisLocal vt;

                            // add to this turn visible characters list with cover and great cover attriubting
                            vt.CoverQuality = high ? 0f : 0.5F;
							vt.GreatCover = item.GetMovementComponent().CheckGreatCover(dist);
                            vt.LastTurnSeen = CTurnManager.GetCurrentTurn();
                            visible.Add( item, vt );
                        }
                    }
                }
            }
            
            
            // Runs for unspotted targets too, so an observer that lost sight is removed from
            // SeenByEnemies. Observers of the same side as the targets, and civilian targets,
            // never reach the global dictionaries.
            if ( chr.GetCharType() != type && globalVisibility != null )
                UpdateGlobalVisibility( globalVisibility, chr, item, spotted );
        }
            
    }
    
    
    /// <summary>
    /// Marks an already tracked character as seen this turn at its current position. Characters
    /// without an entry are left untracked.
    /// </summary>
    public  static void ForceCharSeenThisTurn( CCharacter detectedCharacter )
    {
       
        CCharacterVisDictionaryGlobal global = null;
        switch ( detectedCharacter.GetCharType() )
        {
            case ECharType.OPERATOR:
                global = s_Instance.m_OpponentGlobalVisibility;
                break;
            case ECharType.TERRORIST:
                global = s_Instance.m_PlayerGlobalVisibility;
                break;
        }

          
        if ( !global.ContainsKey( detectedCharacter ) )
            return;

        // The entry is read, edited and written back, the same pattern UpdateGlobalVisibility
        // uses.
        var item = global[detectedCharacter];
        item.LastTurnSeen = CTurnManager.GetCurrentTurn();
        item.LastKnownPosition = detectedCharacter.transform.position;          
        global[detectedCharacter] = item;
    
    }
    
    
    // chr         - the character whose global visibility shal be updated
    // item        - chars visibility of this char (could be seen or not)
    // itemSeen    - was the item seen this turn by chr?
    private static void UpdateGlobalVisibility( CCharacterVisDictionaryGlobal globalVisibility, CCharacter chr, CCharacter item, bool itemSeen )
    {      
        // Keeps one global entry per target: who sees it, when, and where it was last seen. Losing
        // sight removes the observer from SeenByEnemies but keeps LastTurnSeen and the position.
        // Gaining sight adds the entry or observer, stamps the current turn and position, and
        // raises the AI spotting events.
        TCharacterVisGlobal globalVisibilityEntry;
        
        bool newlySpotted = false;
        bool spottedToEnemy = false;
        
        // remove from global vis (unless gets readded a few lines below)
        if ( !itemSeen ) 
        {
            // A target that was never tracked and is not seen now needs no entry.
            if( !globalVisibility.ContainsKey( item ) )
                return;
            
            globalVisibilityEntry = globalVisibility[ item ];
            if ( globalVisibilityEntry.SeenByEnemies.Contains( chr ) )
            {
                globalVisibilityEntry.SeenByEnemies.Remove( chr );
            }

            // The edited entry is written back to the dictionary.
            globalVisibility[ item ] = globalVisibilityEntry;  

            return;
        }


        // char not in global vis dict -> add
        if( !globalVisibility.ContainsKey( item ) )
        {
            globalVisibilityEntry = new TCharacterVisGlobal();
            globalVisibilityEntry.SeenByEnemies = new List<CCharacter>();
            globalVisibility.Add( item, globalVisibilityEntry );
            newlySpotted = true;
        }        
        else // char already in global vis dict, update it as it may be still futher in that list
        {   
            globalVisibilityEntry = globalVisibility[ item ];
            // A gap of 2 or more turns counts as a new sighting. Example: last seen in turn 5, now
            // turn 7, gives 2, so it is new; in turn 6 the gap of 1 is not.
            if ( CTurnManager.GetCurrentTurn() - globalVisibilityEntry.LastTurnSeen >= 2 )         
	        {
                newlySpotted = true;
            }
        }
        
        
        // and enemy list if not in it so far
        if ( !globalVisibilityEntry.SeenByEnemies.Contains( chr ) )
        {
            globalVisibilityEntry.SeenByEnemies.Add( chr );
            // Set when this observer is added to the target's observer list for the first time.
            spottedToEnemy = true;
        }

        // update seeby time and position
        globalVisibilityEntry.LastTurnSeen = CTurnManager.GetCurrentTurn();
        globalVisibilityEntry.LastKnownPosition = item.transform.position;
        globalVisibility[ item ] = globalVisibilityEntry;
       
        
       

        if ( newlySpotted )
        {
            // The first event fires when the target is newly sighted for the side, the second when
            // this observer starts seeing it; both can fire in one call.
            chr.GetAIComponent().EventNewEnemySpotted( true, item );
        }
        
        
        if ( spottedToEnemy )
        {
            chr.GetAIComponent().EventNewEnemySpotted( false, item );
        }
    }
    
    
    // check if a character was/is visible somewhere
    // in the sense of at least one of my characters sees him or all of my characters are aware
    public static bool IsCharacterVisibleGlobally( CCharacter chr )
    {
        // True only if the character's entry was stamped in the current turn. A character with no
        // entry gives false.
        CCharacterVisDictionaryGlobal global = null;
        switch ( chr.GetCharType() )
        {
            case ECharType.OPERATOR:
                global = s_Instance.m_OpponentGlobalVisibility;
               break;
             case ECharType.TERRORIST:
                global = s_Instance.m_PlayerGlobalVisibility;
                break;
        }
        
        TCharacterVisGlobal visData;
        if ( !global.TryGetValue( chr, out visData ) )
            return false;
          
        return (visData.LastTurnSeen == CTurnManager.GetCurrentTurn());
        
    }


    public static int GetKnownEnemiesCount(ECharType enemiesType)
    {
        return GetKnownEnemies( enemiesType ).Count;
    }
    
    
    /// <summary>
    /// OPERATOR selects the opponent dictionary (operators seen by terrorists) and TERRORIST the
    /// player one. Entries count if seen this turn, unless the character is dead or sleeping.
    /// </summary>
    public static List<CCharacter> GetKnownEnemies( ECharType enemiesType )
    {
        List<CCharacter> knownEnemies = new List<CCharacter>();
        
        CCharacterVisDictionaryGlobal dic = null;
        switch ( enemiesType )
        {
            case ECharType.OPERATOR:
                dic = s_Instance.m_OpponentGlobalVisibility;
                break;
            case ECharType.TERRORIST:
                dic = s_Instance.m_PlayerGlobalVisibility;
                break;
        }
        
        foreach ( KeyValuePair<CCharacter, TCharacterVisGlobal> entry in dic )
        {
            if ( entry.Key.GetCurrState() == ECharStates.DEAD || entry.Key.GetCurrState() == ECharStates.SLEEPING )
                continue;

            if ( entry.Value.LastTurnSeen == CTurnManager.GetCurrentTurn() )
                knownEnemies.Add(entry.Key);
        }
        
        return knownEnemies;
    }
    
   
    /// <summary>
    /// Counts enemies, not yet dead, that this particular character is listed as seeing and that
    /// were stamped this turn. Note the side mapping: an operator reads the player dictionary.
    /// </summary>
    public static int GetVisibleEnemiesCountGlobaly( CCharacter character )
    {
        ECharType charType = character.GetCharType();
        
        CCharacterVisDictionaryGlobal dic = null;
        switch ( charType )
        {
            case ECharType.OPERATOR:
                dic = s_Instance.m_PlayerGlobalVisibility;
                break;
            case ECharType.TERRORIST:
                dic = s_Instance.m_OpponentGlobalVisibility;
                break;
        }
        
        int count = 0;
        
        foreach ( KeyValuePair<CCharacter, TCharacterVisGlobal> entry in dic )
        {
            if ( entry.Key.GetCurrState() == ECharStates.DEAD )
                continue;

            if ( entry.Value.SeenByEnemies.Contains(character) )
            {
                if ( entry.Value.LastTurnSeen == CTurnManager.GetCurrentTurn() )
                    count++;
            }
        }
        return count;
    }
    
    
    public static void ToggleCharactersVis( bool state )
    {
        // Searches the scene on each call, and skips sleeping, dead, invisible and ghost
        // characters so their display mode is kept.
        CCharacter[] chars = (CCharacter[]) UnityEngine.Object.FindObjectsOfType( typeof( CCharacter ) );
        foreach ( CCharacter c in chars )
        {
            if ( c.GetCurrState() != ECharStates.SLEEPING && c.GetCurrState() != ECharStates.DEAD &&
                 c.GetCurrenCharVisMode() != ECharVisualMode.INVISIBLE &&
                 c.GetCurrenCharVisMode() != ECharVisualMode.GHOST )
            {
                c.ToggleCharVisibility( state );
            }
        }
    }
   
   
    // returns true if any alive char is within melee attack dist
    public static bool GetNearMeleeAttackableChar( Vector3 origPos, out CCharacter nearChar )
    {
        // Returns the first terrorist, in list order, that is within melee reach; dead and passive
        // ones are never considered.
        nearChar = null;
        List<CCharacter> allEnemyChars = GetAliveTerroristsList();
        foreach ( CCharacter c in allEnemyChars )
        {
            if( CanMeleeAttackChar( origPos, c ) )
            {
                nearChar = c;
                return true;
            }    
        }
        return false;
    }
   
   
    public static bool CanMeleeAttackChar( Vector3 origPos, CCharacter targetChar )
    {
        // Full 3D distance, so height counts: a target 2 units away and 2 units higher is about
        // 2.83 away and out of reach.
        float dist = Vector3.Distance( origPos, targetChar.transform.position );
        if ( dist < 2.5f )
            return true;
        return false;
    }
    
    
    // disable shadows, since they're way to expensive on mobile
    public static void ToggleBlobShadows()
    {
        CCharacter[] chars = GetAllChars();
        foreach( CCharacter chr in chars )
        {
            chr.ToggleBlobShadow();
        }
    }
   
    
    // called from CCharacter ON INCAP
    public static bool IsAnyOperatorIncap()
    {
        // Called from CCharacter when an operator becomes incapacitated.
        return s_Instance.m_IncapOperatorsCount > 0;
    }
    
   
    public static void OperatorIsIncap( CCharacter incap_operator )
    {
        // The counter is not per operator: each call adds one, whatever the argument.
        s_Instance.m_IncapOperatorsCount++;
    }
 
    
    /// <summary>
    /// Returns the first incapacitated operator, in list order, that is within healing reach of
    /// origPos.
    /// </summary>
    public static bool GetNearIncapacitatedChar( Vector3 origPos, out CCharacter nearChar )
    {
        nearChar = null;
        List<CCharacter> ops = GetOperatorsList();
        foreach ( CCharacter c in ops )
        {
            if ( c.GetCurrState() == ECharStates.INCAPACITATED && CanHealIncapOperator( origPos, c ))
            {
                nearChar = c;
                return true;
            }    
        }
        return false;
    }

    /// <summary>
    /// Lowers the death countdown of incapacitated operators in list order and returns the first
    /// one whose countdown reports death. Operators after it are not lowered in that call. Returns
    /// null when nobody died.
    /// </summary>
    public static CCharacter CheckDeathCountdowns()
    {
        bool opDied = false;
        List<CCharacter> ops = GetOperatorsList();
        foreach ( CCharacter c in ops )
        {
            if ( c.GetCurrState() == ECharStates.INCAPACITATED )
            {
                opDied = c.GetCharDataComponent().ReduceDeathCountDown();
                if ( opDied )
                    return c;
            }
        }

        return null;
    }
   

    public static void OperatorIsHealed( CCharacter incap_operator )
    {
        s_Instance.m_IncapOperatorsCount--;
    }
   

    /// <summary>
    /// Uses the same 2.5-unit 3D reach as melee attacks.
    /// </summary>
    public static bool CanHealIncapOperator( Vector3 origPos, CCharacter incapOperator )
    {
        float dist = Vector3.Distance( origPos, incapOperator.transform.position );
        if ( dist < 2.5f )
            return true;
        return false;
    }

   
    public static float GetActivateStKillSqrDist()
    {
        // Equals c_StealthKillDistSqr; callers compare it with squared distances.
        return 3f * 3f; // 3 = m
    }

   
   
    // called from CCharacter when incap countdown reaches 0
    public static void OperatorKilled()
    {
        // signal level failure 
        CMissionState.MissionDone( EMissionDoneResult.FAIL_OPERATOR_KILLED );
    }
   
    
    /// <summary>
    /// Only operators and terrorists are refreshed here; civilians are not.
    /// </summary>
    public static void CheckSpawnEnts()
    {
        // starting sleeping ops will be refreshed at HUD start, since early spawn might have triggered in advance
        // may require further instance calls that are nullified when done in CCharacter.Start()

        List<CCharacter> ops = GetOperatorsList();
        foreach ( CCharacter c in ops )
        {
            c.RefreshTurnsToSpawn();
        }
        // but starting terrorist sleeping might have become enabled in the meantime
        List<CCharacter> terrs = GetTerroristsList();
        foreach ( CCharacter c in terrs )
        {
            c.RefreshTurnsToSpawn();
        }
    }
    

    /// <summary>
    /// Every operator with AP left goes into overwatch; state is not checked.
    /// </summary>
    public static void PutOperatorsWithAPToOverwatchState()
    {
        List<CCharacter> ops = GetOperatorsList();
        foreach ( CCharacter c in ops )
        {
            if ( c.GetCharDataComponent().GetCurrAP() > 0  )
            {
                c.GetStateManagerComponent().SetCurrentSpecialState( ESpecialStates.OVERWATCH );
            }
        }
    }

    
    /// <summary>
    /// Clears special states for the given side. Terrorists are cleared only when aware of an
    /// enemy; other sides are always cleared.
    /// </summary>
    public static void ResetSpecialStates(ECharType charType)
    {
        // Get the list of chars to reset states on
        List<CCharacter> charList = null;
        
        switch ( charType )
        {
            case ECharType.OPERATOR:
                charList = GetOperatorsList();
                break;
            case ECharType.TERRORIST:
                charList = GetTerroristsList();
                break;
            case ECharType.CIVILIAN:
                charList = GetCiviliansList();
                break;
        }   
        
        foreach ( CCharacter chr in charList )
        {
            // Don't reset states for unaware terrorists
            if ( charType != ECharType.TERRORIST ||
                 ( charType == ECharType.TERRORIST && chr.GetAIComponent().IsAwareOfEnemy() ) )
                    chr.GetStateManagerComponent().SetCurrentSpecialState( ESpecialStates.NONE );
        }
    }


    public static bool AreOperatorsUnderFire()
    {
        // True when at least one terrorist that is not dead or passive is awake and aware of an
        // enemy.
        List<CCharacter> listTerrs = CCharacterManager.GetAliveTerroristsList();
        foreach( CCharacter terr in listTerrs )
        {
            if( terr.GetCurrState() != ECharStates.SLEEPING && terr.GetAIComponent().Get_IsAwareOfEnemy() == true )
                return true;
        }
        return false;
    }
    
    //-------------------------------------    

    public static void SelectPrevEnemySeenThisTurn()
    {
        // Steps backwards through the enemies seen this turn; if none is found, the current
        // selection stays.
        CCharacter enemy = GetNextEnemySeenThisTurn( GetActiveChar(), GetSelectedEnemy(), true );
        if ( enemy != null )
            SetSelectedEnemy( enemy );
    }


    public static void SelectNextEnemySeenThisTurn()
    {
        CCharacter enemy = GetNextEnemySeenThisTurn( GetActiveChar(), GetSelectedEnemy() );
        if ( enemy != null )
            SetSelectedEnemy( enemy );
    }

    
    /// <summary>
    /// Collects enemies stamped this turn in dictionary enumeration order and finds the current
    /// selection's slot, then steps one slot with wrap-around. Example with [A, B, C] seen and B
    /// selected: next gives C and previous gives A. With C selected, next wraps to A. With nothing
    /// selected, next gives A and previous gives C.
    /// </summary>
    private static CCharacter GetNextEnemySeenThisTurn( CCharacter byCharacter, CCharacter current_sel_enemy, bool get_prev = false )
    {
        CCharacterVisDictionaryGlobal dic = null;
        
        switch ( byCharacter.GetCharType() )
        {
            case ECharType.OPERATOR:
                dic = s_Instance.m_PlayerGlobalVisibility;
                break;
            case ECharType.TERRORIST:
                dic = s_Instance.m_OpponentGlobalVisibility;
                break;
        }

        // vis_ctr is the real number of entries filled; the array is fixed at 50 slots.
        int vis_ctr = 0;
        int sel_index = -1;
        CCharacter[] seen_characters = new CCharacter[50];

        foreach ( KeyValuePair<CCharacter, TCharacterVisGlobal> entry in dic )
        {
            if( entry.Value.LastTurnSeen == CTurnManager.GetCurrentTurn() )
            {
                if ( entry.Key == current_sel_enemy ) // stop writing, remove that for the selected character
                {
                    sel_index = vis_ctr;
                }
           
                seen_characters[vis_ctr] = entry.Key;
                vis_ctr++;
            }
        }

        if ( seen_characters.Length == 0 )
            return null;


        if ( get_prev )
        {
            if ( sel_index == (int) -1 )            
            {  // should select the last char in that case
                if ( vis_ctr ==0 )
                    return null;
                return seen_characters[vis_ctr-1];

            }         
            if ( sel_index > 0 ) 
            {
                return seen_characters[ sel_index - 1 ];
            }
            else 
            {
                return seen_characters[ vis_ctr-1 ];
            }
        } else 
        {
            if (sel_index == (int) -1)
            {
                return seen_characters[0];
            }
            if (sel_index < (vis_ctr - 1))
            {
                return seen_characters[sel_index + 1];
            }
            else
            {
                return seen_characters[0];
            }
        }
    }

    // called by CGUIEnemyButton when GUIEnemyButton[x] clicked
    public static void SelectEnemyFromScreenList( int enmIdx )
    {
        // Resolves the clicked button's enemy and selects it, with the same toggling as any other
        // selection.
        SetSelectedEnemy( CGUIEnemyButton.GetEnemyFromVisListForIdx( enmIdx ) );
    }
   
    
    /// <summary>
    /// Works as a toggle: passing the already selected enemy, or null when nothing is selected,
    /// clears the selection and its ring. Another enemy becomes selected: the camera centers on it,
    /// its ring and panel open, and the knife-kill flag is updated. The enemy button list and the
    /// fog of war refresh in both cases.
    /// </summary>
    public static void SetSelectedEnemy( CCharacter character, bool ignoreRevealer = false )
    {
        if ( !ignoreRevealer )
        {
            if ( character != null )
                character.GetSelectionRevealer().isActive = true;
            else if ( s_Instance.m_SelectedEnemy != null )
                s_Instance.m_SelectedEnemy.GetSelectionRevealer().isActive = false;
        }
        
        // When clearing, the panel is closed if it was showing the enemy being deselected.
        if( !character && CGUIEnemyPanel.PanelVisibleForChar() == s_Instance.m_SelectedEnemy )
            CGUIEnemyPanel.ToggleEnemyCharPanel( false, null );

        bool awareOfSelected = false; // shall player be able to see enemy health bars
        if ( CCharDestGhost.GhostActive() )
            CCharDestGhost.ShowGhost( false, Vector2.zero );
        
        // if character to select specified
        if ( character )
        {
            // Whether the active operator's senses can see the enemy decides if the panel shows
            // full details; this needs a selected operator.
            awareOfSelected = GetActiveChar().GetAIComponent().GetSenses().CanSeeEnemy(character);
        }

        if ( CGUIEnemyPanel.IsPanelVisible() )
            CGUIEnemyPanel.ToggleEnemyCharPanel( false, null );
        
        // disable selection if enemy is selected
        if ( s_Instance.m_SelectedEnemy == character )
        {
             if ( CGUIEnemyPanel.IsPanelVisible() )
                CGUIEnemyPanel.ToggleEnemyCharPanel( false, null );
        
            // disable revealer
            if ( s_Instance.m_SelectedEnemy != null )
                s_Instance.m_SelectedEnemy.GetSelectionRevealer().isActive = false;
            
            s_Instance.m_SelectedEnemy = null;
            EnableEnemySelRing(false, null);
        } else // enable selection
        {
            s_Instance.m_SelectedEnemy  = character;
            if ( character )
            {
                CCameraManager.StopCamFocusListCor();
                CCameraManager.GetStrategyCamera().CenterTo(character.transform.position);
                
                EnableEnemySelRing(true, character);
                GetActiveChar().SetCanKnifeKillSelEnemyFlag();
                
                s_Instance.m_SelectedEnemyTransform = character.gameObject.transform;
                
                CGUIEnemyPanel.ToggleEnemyCharPanel( true, character, awareOfSelected );  
            }
            else
                EnableEnemySelRing(false, null);  
        }
        
        CGUIEnemyButton.RefreshVisibleEnemiesInfo();
        
		if (character)
			character.ShowCharVision(true);
		
		// Forces the fog-of-war update so the selected enemy's vision shows at once.
		if (FOWSystem.instance)
			FOWSystem.instance.ForcedUpdate();
    }


    /// <summary>
    /// Counts terrorists that are not dead or sleeping and lie strictly closer than dist to pos;
    /// awareness is not checked.
    /// </summary>
    public static int GetAttackingEnemiesCount( Vector3 pos, float dist )
    {
        int cnt = 0;
        foreach ( CCharacter t in s_Instance.m_Terrorists )
        {
            if ( t.GetCurrState() != ECharStates.DEAD && t.GetCurrState() != ECharStates.SLEEPING &&
                Vector3.Distance( t.transform.position, pos ) < dist )
            {
                cnt++;
            }
        }
        return cnt;
    }

    
    // refresh vis mode of all non visible, but stored terrorists
    public static void HideUnseenEnemyGhostOverlays()
    {
        // Every terrorist currently shown as a ghost is made invisible instead.
        foreach( CCharacter t in s_Instance.m_Terrorists )
        {    
            if ( t.GetCurrenCharVisMode() == ECharVisualMode.GHOST)
            {
                t.SetCharacterVisualMode(ECharVisualMode.INVISIBLE);
            }
        }
    }

    
    // -------------------------------------------------------------// called from CRoofGroup 
    public static void RemoveDeadCharsFromRoof( GameObject roofGO )
    {
        // Hides dead characters lying on the given roof or on a direct child of it; nothing
        // happens for a null roof.
        if ( !roofGO )
            return;

        CCharacter[] chars = GetAllChars();
        foreach ( CCharacter c in chars )
        {
            if ( c.GetCurrState() == ECharStates.DEAD )
            {
                GameObject roofGOSubChar = c.GetMovementComponent().GetRoofCharStandsOn();
                if ( roofGOSubChar )
                {
                    if ( roofGOSubChar == roofGO || roofGOSubChar.transform.parent == roofGO.transform )
                    {
                        c.ToggleCharVisibility( false );
                    }
                }
            }
        }
    }

    public static CCharacter GetActCharStealthTargetChar()
    {
        return s_Instance.m_ActCharStealthTargetChar;
    }

    public static void SetActCharStealthTargetChar( CCharacter chr )
    {
        s_Instance.m_ActCharStealthTargetChar = chr;
    }

    public static void SetTeamDetected( bool detected )
    {
        s_Instance.m_TeamDetected = detected;
    }

    public static bool HasTeamBeenDetected()
    {
        return s_Instance.m_TeamDetected;
    }


    public static CCharacter GetSelectedEnemy()
    {
        return s_Instance.m_SelectedEnemy;
    }
    
    public static Transform GetSelectedEnemyTrans()
    {
        return s_Instance.m_SelectedEnemyTransform;
    }

    public static int GetActiveCharAP()
    {
		// Needs a selected operator; GetActiveChar returns null otherwise.
		return CCharacterManager.GetActiveChar().GetCharDataComponent().GetCurrAP();
    }
   
   public static CCharAnimation GetActiveCharAnimComp()
   {
       return GetActiveChar().GetAnimationComponent();   
   }
   
    public static CCharMovement GetActiveCharMoveComp()
   {
       return GetActiveChar().GetMovementComponent();   
   }
   
    public static CCharActionManager GetActiveCharActionManagerComp()
   {
       return GetActiveChar().GetActionManagerComponent();   
   }
   
    
    public static Transform GetActiveCharSpineTransform()
    {
        // These getters return the transforms cached at the last change of operator.
        return s_ActiveCharSpineTransform;
    }
   
   
	  public static Transform GetActiveCharHeadTransform()
   {
       return s_ActiveCharHeadTransform;
   }
   
    
    public static Transform GetActiveCharTransform()
    {
        return s_ActiveCharTransform;
    }
    
    
    public static void SetFirstDeadOperator( CCharacter chr )
    {
        s_FirstDeadOperator = chr;
    }
    
    
    public static CCharacter GetFirstDeadOperator()
    {
        return s_FirstDeadOperator;
    }


    public static Dictionary<CCharacter, TCharacterVisGlobal> Get_PlayerGlobalVisibility()
    {
        return s_Instance.m_PlayerGlobalVisibility;
    }


    public static Dictionary<CCharacter, TCharacterVisGlobal> Get_OpponentGlobalVisibility()
    {
        return s_Instance.m_OpponentGlobalVisibility;
    }

    
    public static void ClearPlayerGlobalVisList()
    {
        s_Instance.m_PlayerGlobalVisibility.Clear();
    }


    public static void ClearOpponentGlobalVisList()
    {
        s_Instance.m_OpponentGlobalVisibility.Clear();
    }


    /// <summary>
    /// Rebuilds a saved global entry. Observer names are resolved through GetAnyCharForName, so a
    /// name that does not resolve adds null. If the character already has an entry, the existing
    /// one is kept and the new data is dropped.
    /// </summary>
    public static void AddToGlobalVisList( bool addToPlayer, CCharacter chr, int lastTurnSeen,
                                           Vector3 lastKnownPosition, List<String> seenByEnemies )
    {
        if ( !chr )
            return;

        TCharacterVisGlobal tCharVis;
        tCharVis = new TCharacterVisGlobal();
        tCharVis.SeenByEnemies = new List<CCharacter>();
        tCharVis.LastTurnSeen = lastTurnSeen;
        tCharVis.LastKnownPosition = lastKnownPosition;
        foreach ( string s in seenByEnemies )
            tCharVis.SeenByEnemies.Add( GetAnyCharForName(s) );

        if ( addToPlayer )
        { 
            if ( !s_Instance.m_PlayerGlobalVisibility.ContainsKey( chr ) )
                s_Instance.m_PlayerGlobalVisibility.Add( chr, tCharVis );
        } else {
            if ( !s_Instance.m_OpponentGlobalVisibility.ContainsKey( chr ) )
                s_Instance.m_OpponentGlobalVisibility.Add( chr, tCharVis );
        }
    }
    
    
    public static void ShowCharacterSelectParticle()
    {
        // A new arrow instance is made on each call and played just above the active operator's
        // feet.
        var particleGO = (GameObject) UnityEngine.Object.Instantiate(Resources.Load( "Prefabs/Particles/Select_char_arrow" ));
        if ( particleGO )
            s_Instance.m_CharSelectionParticle = particleGO.GetComponent<ParticleSystem>();
        if ( !s_Instance.m_CharSelectionParticle )
            return;
        s_Instance.m_CharSelectionParticle.gameObject.transform.position = GetActiveCharTransform().position + Vector3.up * 0.1f;
        s_Instance.m_CharSelectionParticle.Play();
        // do not need the reference anymore
        s_Instance.m_CharSelectionParticle = null;
    }
    
    
    /// <summary>
    /// Clears only the instance reference; ResetStaticVars also clears the rings and the
    /// dead-operator marker.
    /// </summary>
    public static void ResetInstance()
    {
        s_Instance = null;
    }
}
