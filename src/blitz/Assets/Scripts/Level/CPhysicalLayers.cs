/*
 * Turns the inspector booleans into one bitmask with a bit per enum flag, built by UpdateLayers
 * from Start and cached in m_Layers. GetLayers returns the mask and TestLayers checks it against a
 * caller's mask, so UpdateLayers must run again after a boolean changes at runtime.
 */
using UnityEngine;
using System;

public class CPhysicalLayers : MonoBehaviour
{
	public bool m_CameraLineOfSight = false;
	public bool m_CameraCollision = false;
	public bool m_CoverGenerator = false;
	public bool m_CoverEnvelope = false;
	public bool m_Character = false;
	public bool m_ShootingTarget = false;
	public bool m_BodyPart = false;
	public bool m_Grenade = false;
	public bool m_GrenadeObstacle = false;
	public bool m_SmokeZone = false;
	public bool m_TransparentBuilding = false;
	
	/// <summary>
	/// Each value is a distinct single bit, so flags can be OR-combined into one mask.
	/// </summary>
	public enum EPhysicalLayers
	{
		PL_CAMERA_LINEOFSIGHT = 1,
		PL_COVER_GENERATOR = 2,
		PL_COVER_ENVELOPE = 4,
		PL_CHARACTER = 8,
		PL_CAMERA_COLLISION = 16,
		PL_SHOOTING_TARGET = 32,
		PL_BODY_PARTS = 64,
		PL_GRENADE = 128,
		PL_GRENADE_OBSTACLE = 256,
		PL_SMOKE_ZONE = 512,
		PL_TRANSPARENT_BUILDING = 1024
	}

	/// <summary>
	/// Stays 0 until Start runs, so earlier reads see no layers.
	/// </summary>
	private uint m_Layers = 0;

	private void Start()
	{
		UpdateLayers();
	}

	public static uint LayerToUInt( EPhysicalLayers layer )
	{
		return (uint)layer;
	}

	public void UpdateLayers()
	{
		// Each term turns the bool into 0 or 1 and multiplies by uint.MaxValue to get all zero or
		// all one bits, then ANDs with the flag; * binds before &, and & before |. With only
		// m_Character and m_ShootingTarget set, the mask is 8 | 32 = 40.
		m_Layers = 
			Convert.ToUInt32( m_CameraLineOfSight ) * uint.MaxValue & (uint)EPhysicalLayers.PL_CAMERA_LINEOFSIGHT |
			Convert.ToUInt32( m_CoverGenerator ) * uint.MaxValue &(uint) EPhysicalLayers.PL_COVER_GENERATOR |		
			Convert.ToUInt32( m_CoverEnvelope ) * uint.MaxValue & (uint) EPhysicalLayers.PL_COVER_ENVELOPE |
			Convert.ToUInt32( m_Character ) * uint.MaxValue & (uint) EPhysicalLayers.PL_CHARACTER |
			Convert.ToUInt32( m_CameraCollision ) * uint.MaxValue & (uint) EPhysicalLayers.PL_CAMERA_COLLISION |
			Convert.ToUInt32( m_ShootingTarget ) * uint.MaxValue & (uint) EPhysicalLayers.PL_SHOOTING_TARGET |
			Convert.ToUInt32( m_BodyPart ) * uint.MaxValue & (uint) EPhysicalLayers.PL_BODY_PARTS |
			Convert.ToUInt32( m_Grenade ) * uint.MaxValue & (uint) EPhysicalLayers.PL_GRENADE |
			Convert.ToUInt32( m_GrenadeObstacle ) * uint.MaxValue & (uint) EPhysicalLayers.PL_GRENADE_OBSTACLE |
			Convert.ToUInt32( m_SmokeZone ) * uint.MaxValue & (uint) EPhysicalLayers.PL_SMOKE_ZONE |
			Convert.ToUInt32( m_TransparentBuilding ) * uint.MaxValue & (uint) EPhysicalLayers.PL_TRANSPARENT_BUILDING;
	}

	public uint GetLayers()
	{
		return m_Layers;
	}

	/// <summary>
	/// True when any bit is shared: with mask 40, TestLayers(32) is true, TestLayers(1) is false,
	/// and 0 always gives false.
	/// </summary>
	public bool TestLayers( uint l )
	{
		return ( m_Layers & l ) != 0u;
	}
}
