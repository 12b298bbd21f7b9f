/*
 * Holds per-weapon inspector values on a prefab component and exposes them through plain getters.
 * GetWeaponTypeSpecsDescription builds a text id from the weapon type's name and looks it up in
 * the string table.
 */
using UnityEngine;

// The properties of one weapon, set on the weapon prefab.
public class CWeaponData : MonoBehaviour
{
	public EWeaponType	m_WeaponType			= EWeaponType.ASSAULT_RIFLE;
	public string		m_WeaponDisplayName		= "none";
	public string		m_WeaponDesc			= "none";

	public int			m_MaxAmmo				= 5;
	public int			m_MinShots				= 1;
	public int			m_MaxShots				= 3;
	public float		m_BaseHitStrength		= 1.0f;
	public float		m_BulletSpeed			= 100.0f;
	public bool			m_ShowTrail				= true;

	public Vector3		m_LocalPosDelta			= Vector3.zero;
	public Vector3		m_LocalRotDelta			= Vector3.zero;

	public AudioClip	m_ShotSound				= null;
	public AudioClip	m_SilencedShotSound		= null;
	public AudioClip[]	m_ReloadSounds			= new AudioClip[0];
	public float[]		m_ReloadSoundsTime		= new float[0];

	//--------------------------------------------------------------
	public static string GetWeaponTypeSpecsDescription(EWeaponType type)
	{
		// The enum member's name is appended, e.g. ASSAULT_RIFLE gives WEAPON_SPECS_ASSAULT_RIFLE.
		return CText.GetText("WEAPON_SPECS_" + type);
	}

	public EWeaponType GetWeaponType()				{ return m_WeaponType; }
	public string GetWeaponDisplayName()			{ return m_WeaponDisplayName; }
	public int GetMaxAmmo()							{ return m_MaxAmmo; }
	public float GetWeaponBaseHitStrength()			{ return m_BaseHitStrength; }
	public float GetBulletSpeed()					{ return m_BulletSpeed; }
	public bool ShouldShowTrail()					{ return m_ShowTrail; }
	public Vector3 GetLocalPosDelta()				{ return m_LocalPosDelta; }
	public Vector3 GetLocalRotDelta()				{ return m_LocalRotDelta; }
	public AudioClip GetShotSound()					{ return m_ShotSound; }
	public AudioClip GetSilencedShotSound()			{ return m_SilencedShotSound; }

	/// <summary>
	/// The out parameters hand back both bounds in one call, exactly as they are set on the prefab.
	/// </summary>
	public void GetMinMaxShots(out int minShots, out int maxShots)
	{
		minShots = m_MinShots;
		maxShots = m_MaxShots;
	}
}
