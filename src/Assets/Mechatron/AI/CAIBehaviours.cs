/*
 * Supplies AI tuning values through an abstract getter set, with one shared instance for each
 * behaviour type. GetInstance maps the enum to the lazily created Normal or Smart object, so
 * callers read numbers without knowing which set they hold. The two sets share several values and
 * differ in distances, probabilities and target-selection flags.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////
// abstract base class
/////////////////////////////////////////////////////////////////////////////////
public abstract class CAIBehaviourBase
{
	public abstract float GetMaxEnemyDistance();
	public abstract float GetMinEnemyDistance();
	public abstract float GetMinEnemyDistanceDirectPath();
	public abstract float GetMaxShootingAwareDistance();
	public abstract float GetMaxExplosionAwareDistance();
	public abstract float GetTargetSelectionCriticalDistance();
	public abstract bool  GetTargetSelectionShotAtMe();
	public abstract bool  GetTargetSelectionIShotAt();
	public abstract bool  GetTargetSelectionShotFriend();
	public abstract bool  GetTargetSelectionLowHP();
	public abstract bool  GetTargetSelectionStabbedAtMe();
	public abstract float GetTargetShootMinimalProbability();
	public abstract float GetVisibilityAggroSpread();
	public abstract float GetKnifeAttackDodgeProbability();
	public abstract float GetMaxEnemyAttackDangerDifference();
	public abstract float GetCoverOnMoveProbability();
	public abstract int   GetMaxShootsOnMeForCoverChange();
	public abstract float GetCoverProbabilityOnFirstOverwatch();

	/// <summary>
	/// Any enum value other than NORMAL or SMART leaves instance null, which callers receive
	/// unchanged.
	/// </summary>
	public static CAIBehaviourBase GetInstance(EAIBehaviourType type)
	{
		CAIBehaviourBase instance = null;
		switch(type)
		{
			case EAIBehaviourType.NORMAL:		instance = CAIBehaviourNormal.GetInstance();
												break;
			case EAIBehaviourType.SMART:		instance = CAIBehaviourSmart.GetInstance();
												break;
		}

		return instance;
	}
}


/////////////////////////////////////////////////////////////////////////////////
// class implementation for standard AI behaviour
/////////////////////////////////////////////////////////////////////////////////
public class CAIBehaviourNormal : CAIBehaviourBase
{
// constructor and singleton instatiation
	private CAIBehaviourNormal()
	{
	}

	/// <summary>
	/// Created on the first GetInstance call and reused for every later call.
	/// </summary>
	private static CAIBehaviourNormal s_Instance = null;

	public static CAIBehaviourNormal GetInstance()
	{
		if(s_Instance == null)
		{
			s_Instance = new CAIBehaviourNormal();
		}

		return s_Instance;
	}

	//----------------------------------------------------------

// parameters
	public override float GetMaxEnemyDistance()
	{
		// Both sets use 26 here; only the lower bounds differ.
		return 26.0f;
	}

	public override float GetMinEnemyDistance()
	{
		// Normal uses 7 where Smart uses 10.
		return 7.0f;
	}

	public override float GetMinEnemyDistanceDirectPath()
	{
		// Kept above the plain minimum, at 12 against 7; Smart uses 15 against 10.
		return 12.0f;
	}

	public override float GetMaxShootingAwareDistance()
	{
		// Normal uses 15 where Smart uses 18.
		return 15.0f;
	}

	public override float GetMaxExplosionAwareDistance()
	{
		return 20.0f;
	}

	public override float GetTargetSelectionCriticalDistance()
	{
		// Both sets use 5.
		return 5.0f;
	}

	public override bool GetTargetSelectionShotAtMe()
	{
		return true;
	}

	public override bool GetTargetSelectionIShotAt()
	{
		return true;
	}

	public override bool GetTargetSelectionShotFriend()
	{
		// Normal weighs shots at friends during target selection, while Smart does not.
		return true;
	}

	public override bool GetTargetSelectionLowHP()
	{
		// Normal ignores low HP, while Smart weighs it.
		return false;
	}

	public override bool GetTargetSelectionStabbedAtMe()
	{
		return true;
	}

	public override float GetTargetShootMinimalProbability()
	{
		// Normal uses 0.1, half of Smart's 0.2.
		return 0.1f;
	}

	public override float GetVisibilityAggroSpread()
	{
		// Normal uses 5 where Smart uses 10.
		return 5.0f;
	}

	public override float GetKnifeAttackDodgeProbability()
	{
		return 0.1f;
	}

	// difference defines threshold when two danger values are considered the same
	public override float GetMaxEnemyAttackDangerDifference()
	{
		// For example, danger values 0.4 apart fall within Normal's 0.5 and count as the same, but
		// exceed Smart's 0.25.
		return 0.50f;
	}

	public override float GetCoverOnMoveProbability()
	{
		// Normal uses 0.75 where Smart uses 0.25.
		return 0.75f;
	}

	public override int GetMaxShootsOnMeForCoverChange()
	{
		// Normal uses 2 where Smart allows 3.
		return 2;
	}
	
	public override float GetCoverProbabilityOnFirstOverwatch()
	{
		// Both sets use 0.5.
		return 0.5f;
	}
}


/////////////////////////////////////////////////////////////////////////////////
// class implementation smart ai behaviour
/////////////////////////////////////////////////////////////////////////////////
public class CAIBehaviourSmart : CAIBehaviourBase
{
// constructor and singleton instatiation
	private CAIBehaviourSmart()
	{
	}

	/// <summary>
	/// Held separately from the Normal singleton, so each type keeps its own shared object.
	/// </summary>
	private static CAIBehaviourSmart s_Instance = null;

	public static CAIBehaviourSmart GetInstance()
	{
		if(s_Instance == null)
		{
			s_Instance = new CAIBehaviourSmart();
		}

		return s_Instance;
	}

	//----------------------------------------------------------

// parameters
	public override float GetMaxEnemyDistance()
	{
		return 26.0f;
	}

	public override float GetMinEnemyDistance()
	{
		// Smart keeps more distance from enemies than Normal.
		return 10.0f;
	}

	public override float GetMinEnemyDistanceDirectPath()
	{
		return 15.0f;
	}

	public override float GetMaxShootingAwareDistance()
	{
		return 18.0f;
	}

	public override float GetMaxExplosionAwareDistance()
	{
		return 20.0f;
	}

	public override float GetTargetSelectionCriticalDistance()
	{
		return 5.0f;
	}

	public override bool GetTargetSelectionShotAtMe()
	{
		return true;
	}

	public override bool GetTargetSelectionIShotAt()
	{
		return true;
	}

	public override bool GetTargetSelectionShotFriend()
	{
		// The opposite of Normal here; together with the next flag, Smart weighs low HP rather
		// than shots at friends.
		return false;
	}

	public override bool GetTargetSelectionLowHP()
	{
		return true;
	}

	public override bool GetTargetSelectionStabbedAtMe()
	{
		return true;
	}

	public override float GetTargetShootMinimalProbability()
	{
		return 0.2f;
	}

	public override float GetVisibilityAggroSpread()
	{
		return 10.0f;
	}

	public override float GetKnifeAttackDodgeProbability()
	{
		return 0.1f;
	}

	public override float GetMaxEnemyAttackDangerDifference()
	{
		// A tighter threshold than Normal, so fewer danger values are treated as equal.
		return 0.25f;
	}

	public override float GetCoverOnMoveProbability()
	{
		// A third of Normal's probability.
		return 0.25f;
	}

	public override int GetMaxShootsOnMeForCoverChange()
	{
		// Tolerates one more shot than Normal before changing cover.
		return 3;
	}

	public override float GetCoverProbabilityOnFirstOverwatch()
	{
		return 0.5f;
	}

}
