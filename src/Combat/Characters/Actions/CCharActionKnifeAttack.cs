/*
 * Runs a knife melee attack as a coroutine, so callers must start it with StartCoroutine. The hit
 * is rolled up front, then the attacker walks to the target, faces it, swaps its visible weapon
 * for a bayonet prefab in its hand and plays the stab. Damage or a miss text follows a fixed 0.8 s
 * later, and the bayonet is destroyed and the weapon shown again once the clip has run out.
 */
using UnityEngine;
using System.Collections;

public class CCharActionKnifeAttack : MonoBehaviour 
{
    public IEnumerator PeformAction(CCharacter chr, CCharacter targetChr, float fixedProb = 0.0f)
    {
        targetChr.GetAIComponent().SetAttackedByKnifeInTurn(chr);

        float hitProb = CCombatMath.GetAbilityProb(EAbilities.KNIFE_ATTACK, chr, targetChr);

        //Unless it is specified, don't use fixed probability
        if (fixedProb > 0) hitProb = fixedProb;


        // The outcome is settled here, before any movement, so nothing that happens on the way to
        // the target changes it.
        bool hasHit = Random.value < hitProb;

        chr.GetStateManagerComponent().InitState(ECharStates.MOVING_TO_DEST);
        chr.GetMovementComponent().MoveTo(targetChr.gameObject.transform.position, null, 0.85f);

        // wait until we finish moving
        while (chr.GetMovementComponent().IsMoving())
            yield return 0;

        chr.GetMovementComponent().FaceTarget(targetChr.gameObject);

        string stab_anim = string.Empty;

        stab_anim = CCharAnimDefs.GetAnimName(ECharAnimations.KNIFE_ATTACK_FRONT);

        float anim_len = chr.gameObject.animation[stab_anim].length;
        // Clips shorter than 0.5 s count as 0.5 s for the final wait below.
        if (anim_len < 0.5f) anim_len = 0.5f;
        
        Transform handTransform = chr.GetWeaponManagerComponent().GetWeaponTransformParent();
        GameObject knife = (GameObject)Instantiate(Resources.Load("Prefabs/Weapons/bayonet"));
        knife.transform.parent = handTransform;
        knife.transform.localPosition = new Vector3(0.082f, -0.02f, 0.0f);
        knife.transform.localEulerAngles = new Vector3(-6.91f, 1.63f, 70.8f);
        chr.GetWeaponManagerComponent().ShowWeapon(false);

        chr.gameObject.animation.CrossFade(stab_anim, 0.3f);

        yield return new WaitForSeconds(0.3f);

        CSingleShotAudio.PlayKnifeAttackSound(chr);

        yield return new WaitForSeconds(0.5f);

        if (hasHit)
        {
            bool isCrit = false;
            int dmg_caused = CCombatMath.GetHitDamage(EAbilities.KNIFE_ATTACK, chr, targetChr, out isCrit);

            // check if we just killed the enemy and setup the hit info before performing that hit!	
            if (Mathf.Abs(dmg_caused) > targetChr.GetCharDataComponent().GetHP())
            {							
				// Set only when damage is greater than current HP (damage equal to HP does not
				// count), and before Hit, so that the killing blow pushes the Body rigidbody away
				// from the attacker with force 2.
				targetChr.SetTerminalHitInfo(targetChr.transform.Find("Body").gameObject.GetComponent<Rigidbody>(), targetChr.gameObject.transform.position - chr.gameObject.transform.position, 2f);				
			} 						
								           			            				
            targetChr.Hit(dmg_caused, chr.gameObject, 0.0f, targetChr.transform.position - chr.transform.position, isCrit, EHitDamageType.CLOSE_COMBAT);
        }
        else 
        {
            CGUIFlyOutText.CreateFlyOutText(targetChr, CText.GetText("ACTION_MISSED"), CGUIFlyOutText.EFlyOutTextType.WARNING, 1.0f);
        }

        // 0.3 s plus 0.5 s have already passed since the crossfade, so this waits out the rest of
        // the clip; a 1.5 s clip waits 0.7 s more.
        yield return new WaitForSeconds(anim_len - 0.8f);
        Destroy(knife);
        chr.GetWeaponManagerComponent().ShowWeapon(true);

    }
}
