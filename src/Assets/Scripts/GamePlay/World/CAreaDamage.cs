/*
 * Applies an explosion to characters near a point. Each character within the radius that is not
 * dead, sleeping or incapacitated, and has no cover-generator collider between the origin and its
 * chest, is either shaken (flashbang) or hit with damage that falls off with distance. Hits and
 * kills on terrorists are counted so that two or more can trigger a multi-kill or multi-hit
 * achievement.
 */
using UnityEngine;

public class CAreaDamage : MonoBehaviour
{
	public enum EExplosionType
	{
		FRAG_GRENADE,
		BASIC_MINE,
		FLASHBANG,
		MORTAR_SHELL,
	};
	public static void SimulateExplosion(Vector3 origin, EExplosionType explosion_type, float areaExtension = 0)
	{
		float MAX_DAMAGE = 1.0f;
		float AREA_RADIUS = 5.0f;
		
		int explosionKill = 0;
		int explosionHit = 0;

		AREA_RADIUS = GetBaseExplosionRadius(explosion_type);
		
		switch(explosion_type)
		{
		case EExplosionType.FRAG_GRENADE:
			MAX_DAMAGE = 8.5f;
			break;
		case EExplosionType.FLASHBANG:
			MAX_DAMAGE = 8.5f;
			break;
		case EExplosionType.BASIC_MINE:
			MAX_DAMAGE = 10.0f;
			break;
		case EExplosionType.MORTAR_SHELL:
			MAX_DAMAGE = 20.0f;
			break;
		}	
		
		// The base radius is widened by areaExtension, e.g. a frag grenade with extension 1
		// reaches 4 units.
		AREA_RADIUS += areaExtension;
			
		CCharacter[] chars = FindObjectsOfType(typeof(CCharacter)) as CCharacter[];
			
		foreach (CCharacter curr_char in chars)
		{
			float distance = Vector3.Distance(curr_char.transform.position, origin);
				
			if (distance < AREA_RADIUS && curr_char.GetCurrState() != ECharStates.DEAD 
				&& curr_char.GetCurrState() != ECharStates.SLEEPING && curr_char.GetCurrState() != ECharStates.INCAPACITATED)
			{
				uint coverLayer 		= CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_COVER_GENERATOR);
				bool obstructed = false;
				RaycastHit hit;
				Vector3 target 		= curr_char.GetBodyTargetPosition(ECharBodyTargetTypes.CHEST);
				Vector3 dir 		= target - origin;
				
				// The ray aims at the chest, while the radius check and the falloff use the
				// distance to the character's root position.
				obstructed 		= CTools.Raycast(origin, dir, out hit, dir.magnitude, coverLayer);
					
				if (!obstructed)
				{
					Rigidbody spineRBdy = curr_char.transform.Find("Hips/Spine/Spine1/Spine2").gameObject.GetComponent<Rigidbody>();
						
					float currDamage = 0.0f;
					
					// Full strength within one unit, then linear falloff to zero at the radius. A
					// frag grenade (radius 3) at distance 2 gives 1 - 1/2 = 0.5, so Hit gets 75
					// and the terminal hit info 4.25. A mortar shell (radius 5) at distance 3 also
					// gives 0.5, so Hit gets 60.
					if (distance < 1.0f)
					{
						currDamage = 1.0f;
					}
					else
					{
						currDamage = 1.0f - ((distance - 1.0f) / (AREA_RADIUS - 1.0f));
					}
					
					Vector3 hitDirection = (curr_char.transform.position - origin).normalized;
										
					bool killed = false;
					
					if(explosion_type == EExplosionType.FLASHBANG)
					{
						curr_char.GetStateManagerComponent().InitShakenState();
						CGUIFlyOutText.CreateFlyOutText(curr_char, CText.GetText("CHAR_DISORIENTED"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);
					}
					else
					{
						// The terminal hit info uses the per-type MAX_DAMAGE scale, separate from
						// the fixed 150 or 120 base passed to Hit.
						curr_char.SetTerminalHitInfo(spineRBdy, hitDirection, (MAX_DAMAGE * currDamage));
						
						if(explosion_type == EExplosionType.BASIC_MINE)
						{	
							killed = curr_char.Hit((int)(150 * currDamage), null, dir, false, EHitDamageType.MINE_EXPLOSION);
						}
						else if(explosion_type == EExplosionType.MORTAR_SHELL)
						{
							killed= curr_char.Hit((int)(120 * currDamage), null, dir, false, EHitDamageType.MORTAR_SHELL);
						}
						else
						{
							killed = curr_char.Hit((int)(150 * currDamage), null, dir, false, EHitDamageType.GRENADE_EXPLOSION);
						}
					}
					
					// Flashbangs never set killed, so they reach their achievement only through
					// two or more terrorists hit.
					if(curr_char.GetCharType() == ECharType.TERRORIST)
					{
						explosionHit++; //we want to determine, whether an enemy got hit by the explosion
						if(killed){
							explosionKill++;
						}
					}
				}
			}
		}
		
		// Mortar shells can pass this check on two kills but trigger no achievement.
		if(explosionKill >= 2 || (explosion_type == EExplosionType.FLASHBANG && explosionHit >= 2)){
			if(explosion_type == EExplosionType.FRAG_GRENADE)
			{
				CAchievements.AchievementEventActivated(CAchievements.EAchievement.MULTIKILL_GRENADE);
			}
			else if(explosion_type == EExplosionType.BASIC_MINE)
			{
				CAchievements.AchievementEventActivated(CAchievements.EAchievement.MINE_KILL);
			}
			else if(explosion_type == EExplosionType.FLASHBANG)
			{
				CAchievements.AchievementEventActivated(CAchievements.EAchievement.MULTIHIT_FLASH);
			}
		}
	}
	
	/// <summary>
	/// The final 0 is reached only for a value outside the four listed types.
	/// </summary>
	public static float GetBaseExplosionRadius(EExplosionType explosionType){
		switch(explosionType){
		case EExplosionType.BASIC_MINE:
			return 3.0f;
		
		case EExplosionType.FLASHBANG:
			return 3.0f;
		
		case EExplosionType.FRAG_GRENADE:
			return 3.0f;
		
		case EExplosionType.MORTAR_SHELL:
			return 5.0f;
		}
		
		return 0.0f;
	}
}
