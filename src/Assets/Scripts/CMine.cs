/*
 * Places a new mine object half a unit ahead of its owner and aims it at the owner's opposing
 * side. Proximity mines scan every character each frame for a living, awake enemy within
 * c_TriggerDist, while remote mines skip the scan and are handed to the owner's character data to
 * wait for Detonate. Detonate runs once, spawning the explosion effect and area damage and then
 * destroying the mine.
 */
using UnityEngine;
using System.Collections;

// A mine laid by a character: a proximity mine goes off when an enemy steps near, a remote mine when its owner detonates it.
public class CMine : MonoBehaviour
{
	private const float		c_TriggerDist		= 1.5f;

	private ECharType		m_EnemyCharType		= ECharType.TERRORIST;
	private bool			m_Remote			= false;
	private float			m_DmgRadiusExt		= 0.0f;
	private bool			m_Detonated			= false;

	public static void DropMine(CCharacter owner, bool remote, float dmgRadiusExt)
	{
		GameObject go = new GameObject(remote ? "RemoteMine" : "ProximityMine");
		go.transform.position = owner.transform.position + owner.transform.forward * 0.5f;

		CMine mine = go.AddComponent<CMine>();
		mine.m_Remote = remote;
		mine.m_DmgRadiusExt = dmgRadiusExt;
		// Mines laid by operators target terrorists; a mine from any other character type targets
		// operators.
		mine.m_EnemyCharType = (owner.GetCharType() == ECharType.OPERATOR) ? ECharType.TERRORIST : ECharType.OPERATOR;

		if (remote)
		{
			owner.GetCharDataComponent().StoreRemoteMine(mine);
		}
	}

	void Update()
	{
		if (m_Remote || m_Detonated)
		{
			return;
		}

		foreach (CCharacter chr in CCharacterManager.GetAllCharsList())
		{
			ECharStates state = chr.GetCharState();
			if (chr.GetCharType() == m_EnemyCharType && state != ECharStates.DEAD && state != ECharStates.SLEEPING &&
				Vector3.Distance(chr.transform.position, transform.position) < c_TriggerDist)
			{
				Detonate();
				return;
			}
		}
	}

	public void Detonate()
	{
		// The flag stops a second blast when Detonate is called again before Destroy removes the
		// object at the end of the frame.
		if (m_Detonated)
		{
			return;
		}
		m_Detonated = true;

		Vector3 pos = transform.position;
		GameObject explosion = new GameObject("MineExplosion");
		explosion.transform.position = pos;
		explosion.AddComponent<CEffectExplosion>();

		CAreaDamage.SimulateExplosion(pos, CAreaDamage.EExplosionType.BASIC_MINE, m_DmgRadiusExt);
		CCharacterManager.NotifyCharactersAboutExplosion(ECharType.TERRORIST, pos);

		Destroy(gameObject);
	}
}
