using UnityEngine;
using System.Collections;

public class CLoaderScene : MonoBehaviour
{
	//================================//

	public static CLoaderScene s_Instance;

	public GameObject m_Panel;
	public GameObject m_LoadingText;
	public GameObject m_TriviaText;
	public GameObject m_Camera;

	public UITexture m_BcgTexture;

	//The hints shown to the user
	public string[] m_LoadingHints;

	public CGUILoadingScreen m_LoadingScr;
	public UISprite m_ProgressBarForeground;
	public GameObject m_ProgressBar;

	/// <summary>
	/// Is the loader visible
	/// </summary>
	private bool m_IsVisible = false;

	//==========================================================================//
	// MONO
	//==========================================================================

	void Awake()
	{
		// Any other object named GUILoader is destroyed, so a loader kept alive by
		// DontDestroyOnLoad does not stay beside this one.
		GameObject loader = GameObject.Find( "GUILoader" );
		if( loader && loader != this.gameObject ) {
			Destroy( loader );
		}
		
		// Toggle and DestroyLoader dereference this, so they need Awake to have run first and must
		// not be called after DestroyLoader.
		s_Instance = this;	

		//Compute size of background camera so that it matches current aspect ratio
		ComputeCameraSize();	
	}
	
	IEnumerator Start() {
		Debug.Log("LOADER");
		//Make sure the texts are refreshed
		CText.RefreshLabelTexts();		
	
		string suffix = CTools.DefaultSceneSuffix();
				
		// Keeps the loader alive through the LoadLevel calls below, so the loaded scene can hide
		// it with Toggle or remove it with DestroyLoader.
		DontDestroyOnLoad( this.gameObject );
		//Is the loader visible
		m_IsVisible = true;

		// WaitForSeconds runs on scaled time, so a timeScale of 0 left over from the previous
		// scene would make the wait never end.
		Time.timeScale = 1.0f;
		yield return new WaitForSeconds( 0.7f );
		
		Debug.Log("LOADER 1 ");
		if( CTools.PlayedOnComputer() ) {
			Screen.showCursor = false;
		}
		
		//We start with the intro if the script was run directly
		if( CTransLevelData.s_Instance == null ) {
			
			//Show the texts
			ShowTexts();
			
			// If the suffixed variant is not in the build, the plain scene name is loaded instead.
			if( !Application.CanStreamedLevelBeLoaded( "Scene_Starter" + suffix ) ) {
				suffix = string.Empty;
			}
			Debug.Log("LOADER 2 " + suffix);
			Application.LoadLevel( "Scene_Starter" + suffix );
		}
		//The script was not run directly so we have to load the corresponding scene
		else {
			// A value of -1 in either index selects the menu. Camp numbers 101, 102 and 201 select
			// cutscenes, and any other value selects a normal level.
			int level_num = CTransLevelData.GetLevelToLoadIdx();
			int camp_num = CTransLevelData.GetCampToLoadIdx();
			//Menu scene needs to be loaded
			if( level_num == -1 || camp_num == -1 ) {
				ShowBackground( true, -1, -1 );
				ShowTexts();
				//Wait for the background to be loaded
				yield return 0;
				if( !Application.CanStreamedLevelBeLoaded( "Scene_Starter" + suffix ) ) {
					suffix = string.Empty;
				}
				Debug.Log("LOADER 3 " + suffix);
				Application.LoadLevel( "Scene_Starter" + suffix );
			}
			//A scene needs to be loaded
			else {
				//Cutscene 1
				if( camp_num == 101 ) {
					ShowBackground( true, 1, 5 );
					ShowTexts();
					//Wait for the background to be loaded
					yield return 0;
					if( !Application.CanStreamedLevelBeLoaded( "Scene_Intro" + suffix ) ) {
						suffix = string.Empty;
					}
					Debug.Log("LOADER 4 " + suffix);
					Application.LoadLevel( "Scene_Intro" + suffix );
				}
				//Cutscene 1.1
				else if( camp_num == 102 ) {
					ShowBackground( true, 1, 1 );
					ShowTexts();
					//Wait for the background to be loaded
					yield return 0;
					if( !Application.CanStreamedLevelBeLoaded( "Scene_1_1_Cutscene" + suffix ) ) {
						suffix = string.Empty;
					}
					Debug.Log("LOADER 5 " + suffix);
					Application.LoadLevel( "Scene_1_1_Cutscene" + suffix );
				}
				//Cutscene 2.1
				else if( camp_num == 201 ) {
					ShowBackground( true, 2, 1 );
					ShowTexts();
					//Wait for the background to be loaded
					yield return 0;
					if( !Application.CanStreamedLevelBeLoaded( "Scene_2_1_Cutscene" + suffix ) ) {
						suffix = string.Empty;
					}
					Debug.Log("LOADER 6 " + suffix);
					Application.LoadLevel( "Scene_2_1_Cutscene" + suffix );
				}
				//Normal scene
				else {
					ShowBackground( true, camp_num, level_num );
					ShowTexts();
					//Wait for the background to be loaded
					yield return 0;
					// For camp 2 and level 3 with an empty suffix, this loads "Scene_2_3". The
					// background was loaded from "Textures/LoadingScreenLevel_2_3".
					if( !Application.CanStreamedLevelBeLoaded( "Scene_" + camp_num + "_" + level_num + suffix ) ) {
						suffix = string.Empty;
					}
					Debug.Log("LOADER 7 " + suffix);
					Application.LoadLevel( "Scene_" + camp_num + "_" + level_num + suffix );
				}
			}
		}
	}

	//==========================================================================//
	// TEXTS
	//==========================================================================

	/// <summary>
	/// Show the texts
	/// </summary>
	void ShowTexts()
	{
		//Set labels
		m_LoadingText.GetComponent<UILabel>().text = CText.GetText( "LOADING_LABEL" );
		
		//Random trivia
		m_TriviaText.GetComponent<UILabel>().text = CText.GetText( "LOADING_HINT_PREFIX" ) +  CText.GetText( m_LoadingHints[ Random.Range( 0, m_LoadingHints.Length ) ] ) + CText.GetText( "LOADING_HINT_POSTFIX" );
	}

	//==========================================================================//
	// STATES
	//==========================================================================

	/// <summary>
	/// When loading is done, set not visible
	/// </summary>
	public static void Toggle( bool state, float time )
	{
		//Reset IsVis animation and start over
		float duration = time;
		// The texts and background are hidden at once, but IsVisible keeps its old value until
		// time seconds have passed.
		if( !state ) {
			s_Instance.m_LoadingText.SetActive( false );
			s_Instance.m_TriviaText.SetActive( false );
			s_Instance.m_BcgTexture.gameObject.SetActive( false );
		}
		
		s_Instance.SetIsVis( duration, state );
	}

	/// <summary>
	/// Set IsVis state with a delay
	/// </summary>
	private void SetIsVis( float dur, bool state )
	{
		StartCoroutine( SetIsVisCor( dur, state ) );
	}

	/// <summary>
	/// Coroutine for setting IsVis
	/// </summary>
	IEnumerator SetIsVisCor( float dur, bool state )
	{
		//Wait for animation to end
		yield return new WaitForSeconds( dur );

		//Set it
		m_IsVisible = state;
	}

	/// <summary>
	/// Remove the object
	/// </summary>
	public static void DestroyLoader()
	{
		Destroy( s_Instance.gameObject );
		s_Instance = null;
	}


	//==========================================================================//
	// ACCESSORS
	//==========================================================================

	/// <summary>
	/// Returns if loader is visible
	/// </summary>
	public static bool IsVisible()
	{
		// Unity's null check also treats a destroyed instance as missing.
		if( !s_Instance ) {
			return false;
		}
		return s_Instance.m_IsVisible;
	}

	//==========================================================================//
	// CAMERA
	//==========================================================================

	/// <summary>
	/// Compute the camera size so that background is correctly displayed in different aspect ratios
	/// </summary>
	private void ComputeCameraSize()
	{
		// orthographicSize is this value divided by the screen's aspect ratio. A 1920x1080 screen
		// gives 1.0, and a 1024x768 screen gives about 1.33.
		float startingOrthoSize = 1.7777778f;
		float defaultRatio = (float)( Screen.width ) / (float)( Screen.height );
		m_Camera.GetComponent<Camera>().orthographicSize = startingOrthoSize / defaultRatio;
	}
	
	/// <summary>
	/// Show background picture
	/// </summary>
	private void ShowBackground( bool show, int campIdx, int lvlIdx )
	{
		if( show ) {
			m_BcgTexture.enabled = true;
			if( campIdx == -1 || lvlIdx == -1 ) {
				m_BcgTexture.mainTexture = Resources.Load( "Textures/LoadingScreenMenu" ) as Texture2D;
			}
			else {
				m_BcgTexture.mainTexture = Resources.Load( "Textures/LoadingScreenLevel_" + campIdx + "_" + lvlIdx ) as Texture2D;
			}
		}
		else {
			m_BcgTexture.enabled = false;
		}
	}
}
