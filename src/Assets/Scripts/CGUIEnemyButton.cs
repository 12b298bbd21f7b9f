/*
 * Fills a fixed row of nine enemy target icons with hit-chance labels. RefreshVisibleEnemiesInfo
 * puts the x-th known terrorist in slot x and records it in m_EnemySortedList, so
 * GetEnemyFromVisListForIdx can map a slot index back to its enemy. ShowTargetButtons shows or
 * hides the whole row and refreshes when showing. Both do nothing while s_CanShowEnemyButtons is
 * false, and Awake sets it to false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CGUIEnemyButton : MonoBehaviour {
	public UILabel m_EnemiesButtonLabel;
	public GameObject m_EnemiesButton;


	/// <summary>
	/// Both loops index slots 0 to 8 directly, so each array must hold at least nine entries.
	/// </summary>
	public UISprite	[] m_EnemyTargets = new UISprite[9];
	public UILabel	[] m_EnemyTargetsHitProbText = new UILabel[9];
	
	private static CGUIEnemyButton s_Instance;
	/// <summary>
	/// Set when ShowTargetButtons hides the row, so later refreshes leave it hidden.
	/// </summary>
	private bool	m_DontShow;

	public static bool s_CanShowEnemyButtons = false;
	
	void Awake()
	{
		s_Instance = this;
		s_CanShowEnemyButtons = false;
	}
	// Use this for initialization
	void Start () {
		HideTargets();
	}

	public static void ResetStaticVars ()
	{
		s_Instance = null;
	}
	
	void HideTargets()
	{
		foreach( UISprite enemy in m_EnemyTargets )
		{
			enemy.enabled = false;
		}
	}

	public static void ShowTargetButtons(bool show)
	{
		if( s_CanShowEnemyButtons == false) return;

		s_Instance.m_DontShow = !show;

		// Showing or hiding switches whole slot objects on or off, whereas the refresh only
		// toggles the sprite and label components.
		for (int x = 0; x < 9; x++ )
		{
			s_Instance.m_EnemyTargets[x].gameObject.SetActive(show);

			if( s_Instance.m_EnemyTargetsHitProbText[x] ) 
				s_Instance.m_EnemyTargetsHitProbText[x].enabled = show;
		}
		
		if(show)
		{
			RefreshVisibleEnemiesInfo();
		}
	}
	
	IEnumerator RefreshVisibleEnemiesInfoDelay( float delay )
	{
		yield return new WaitForSeconds(delay);
		
		RefreshVisibleEnemiesInfo();
	}
	
	public static void RefreshVisibleEnemiesInfoDelayed( float delay )
	{
        // The coroutine runs on the instance; after the wait, the refresh checks all its guards
        // again.
        if (s_Instance == null) return;
		s_Instance.StartCoroutine(s_Instance.RefreshVisibleEnemiesInfoDelay( delay ));
	}
	
	public static void RefreshVisibleEnemiesInfo ()
	{
		if( s_CanShowEnemyButtons == false) return;
		if( s_Instance == null ) return;
		if( s_Instance.m_DontShow ) return; // if a special mode has made the buttons hidden, don't refresh info
		if( CCharacterManager.GetActiveChar() == null ) return;
		
		List<CCharacter> enemies = CCharacterManager.GetKnownEnemies( ECharType.TERRORIST );
		CCharSenses activeCharSenses = CCharacterManager.GetActiveChar().GetSensesComponent();
	
		// Tested only against 0 and 2. At 0 no slot counts as visible; at exactly 2 the label uses
		// aimed-shot probability, otherwise basic-shot.
		int apRequired = CCharacterManager.GetActiveCharAP();

		for (int x = 0; x < 9; x++ )
		{
			// Slots past the enemy count stay null, so GetEnemyFromVisListForIdx returns null for
			// them.
			s_Instance.m_EnemySortedList[x] = null;

			if( x < enemies.Count  )
			{
				s_Instance.m_EnemySortedList[x] = enemies[x];

				bool canSee = activeCharSenses.CanSeeEnemy( enemies[x] );
				bool isSelected = CCharacterManager.GetSelectedEnemy() == enemies[x];

				// If we don't seem to have AP for a shot, don't highlight it, we can't shoot it
				if( apRequired == 0 )
				{
					canSee = false;
				}

				s_Instance.m_EnemyTargets[x].enabled = true;
				// The sprite depends only on selection: the selected enemy gets Target_ON_Select
				// and the rest get Target_ON, seen or not. Visibility sets only the tint and the
				// label.
				if( canSee && isSelected )
				{
					s_Instance.m_EnemyTargets[x].spriteName = "Target_ON_Select";
				}
				else if( canSee && isSelected == false )
				{
					s_Instance.m_EnemyTargets[x].spriteName = "Target_ON";
				}
				else if( canSee == false && isSelected )
				{
					s_Instance.m_EnemyTargets[x].spriteName = "Target_ON_Select";
				}
				else
				{
					s_Instance.m_EnemyTargets[x].spriteName = "Target_ON";
				}

				if( canSee )
				{
					s_Instance.m_EnemyTargets[x].color = new Color(1f, 0.35f, 0.35f, 1f);

					s_Instance.m_EnemyTargetsHitProbText[x].enabled = true;		

					float hitProb = 0f;
					if( CCharacterManager.GetActiveCharAP() == 2 )
					{
						hitProb = CCombatMath.GetAbilityProb( EAbilities.AIMED_SHOT, CCharacterManager.GetActiveChar(), enemies[x] );
					}
					else
					{
						hitProb = CCombatMath.GetAbilityProb( EAbilities.BASIC_SHOT, CCharacterManager.GetActiveChar(), enemies[x] );
					}

					// The probability is treated as a fraction and shown rounded: 0.456 becomes
					// 46%.
					s_Instance.m_EnemyTargetsHitProbText[x].text = string.Empty + Mathf.RoundToInt( hitProb * 100 ) + "%";
					s_Instance.m_EnemyTargetsHitProbText[x].color = new Color(1f, 1f, 1f, 0.8f);
				}
				else
				{
					s_Instance.m_EnemyTargets[x].color = new Color(1f, 1f, 1f, 0.5f);

					s_Instance.m_EnemyTargetsHitProbText[x].enabled = false;
				}
			}
			// otherwise just sit around and look pretty, doing noting
			else
			{
				s_Instance.m_EnemyTargets[x].enabled = false;
				s_Instance.m_EnemyTargetsHitProbText[x].enabled = false;
			}
		}

	}

	CCharacter[] m_EnemySortedList = new CCharacter[9];
	/// <summary>
	/// Returns what the last refresh stored; an idx outside 0 to 8 throws IndexOutOfRangeException.
	/// </summary>
	public static CCharacter GetEnemyFromVisListForIdx( int idx )
	{
		return s_Instance.m_EnemySortedList[idx];
	}
}
