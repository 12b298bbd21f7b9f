/*
 * Picks and plays a reload animation, then refills the weapon. The clip is chosen by stance first,
 * then, for standing characters only, by cover envelope type (left standing corner, right standing
 * corner, or anything else or no cover), then by weapon type, with any other weapon type falling
 * back to a pistol clip. A flyout text announces the reload at once, while the call to Reload
 * waits until the clip finishes, so the weapon's state changes at the end of the animation. The
 * method is a coroutine and must be started with StartCoroutine.
 */
using UnityEngine;
using System.Collections;

public class CCharActionReload : MonoBehaviour 
{
    public IEnumerator PeformAction(CCharacter m_CCharacter, CCoverEnvelope envelope)
    {
        string reload_anim = string.Empty;
        EWeaponType weaponType = m_CCharacter.GetWeaponManagerComponent().GetWeaponType();

        // The text is shown before any branching, so it appears even when the character is
        // invisible and no animation plays.
        CGUIFlyOutText.CreateFlyOutText(m_CCharacter, CText.GetText("ACTION_RELOADING"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);

        if(m_CCharacter.GetMovementComponent().IsStanding())
        {

            // A Unity object tested as a bool, so a null or destroyed envelope takes the plain
            // standing branch below.
            if(envelope)
            {
                // Standing left-corner cover has its own clips for the rifle, LMG, shotgun and
                // sniper.
                if(envelope.GetEnvelopeType()== ECoverEnvelopeType.CET_LEFTCORNER_STAND)
                {
                    if (weaponType == EWeaponType.ASSAULT_RIFLE)
                    {
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_ARIFLE_STAND_CORNER_LEFT);
                    }
                    else if (weaponType == EWeaponType.LIGHT_MACHINE_GUN)
                    {
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_LMG_STAND_CORNER_LEFT);
                    }
                    else if (weaponType == EWeaponType.SHOTGUN)
                    {
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SHOTGUN_STAND_CORNER_LEFT);

                    }
                    else if (weaponType == EWeaponType.SNIPER_RIFLE)
                    {
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SNIPER_STAND_CORNER_LEFT);

                    }
                    else
                    {
                        // There is no corner-specific pistol clip, so pistols and any other weapon
                        // type use the plain standing pistol reload, even at a corner.
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_PISTOL_STAND);
                    }
                }
                else if(envelope.GetEnvelopeType()== ECoverEnvelopeType.CET_RIGHTCORNER_STAND)
                {
                    if (weaponType == EWeaponType.ASSAULT_RIFLE)
                    {
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_ARIFLE_STAND_CORNER_RIGHT);
                    }
                    else if (weaponType == EWeaponType.LIGHT_MACHINE_GUN)
                    {
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_LMG_STAND_CORNER_RIGHT);
                    }
                    else if (weaponType == EWeaponType.SHOTGUN)
                    {
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SHOTGUN_STAND_CORNER_RIGHT);

                    }
                    else if (weaponType == EWeaponType.SNIPER_RIFLE)
                    {
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SNIPER_STAND_CORNER_RIGHT);

                    }
                    else
                    {
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_PISTOL_STAND);
                    }
                 
                }
                else {
                        if (weaponType == EWeaponType.ASSAULT_RIFLE)
                    {
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_ARIFLE_STAND);
                    }
                    else if (weaponType == EWeaponType.LIGHT_MACHINE_GUN)
                    {
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_LMG_STAND);
                    }
                    else if (weaponType == EWeaponType.SHOTGUN)
                    {
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SHOTGUN_STAND);

                    }
                    else if (weaponType == EWeaponType.SNIPER_RIFLE)
                    {
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SNIPER_STAND);

                    }
                    else
                    {
                        reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_PISTOL_STAND);
                    }
                }
            }
            else
            {
                if (weaponType == EWeaponType.ASSAULT_RIFLE)
                {
                    reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_ARIFLE_STAND);
                }
                else if (weaponType == EWeaponType.LIGHT_MACHINE_GUN)
                {
                    reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_LMG_STAND);
                }
                else if (weaponType == EWeaponType.SHOTGUN)
                {
                    reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SHOTGUN_STAND);
                }
                else if (weaponType == EWeaponType.SNIPER_RIFLE)
                {
                    reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SNIPER_STAND);
                }
                else
                {
                    reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_PISTOL_STAND);
                }
            }

        }
        else
        {

           
            // Crouched characters ignore the envelope entirely and use the crouch clip for their
            // weapon.
            if (weaponType == EWeaponType.ASSAULT_RIFLE)
            {
                reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_ARIFLE_CROUCH);
            }
            else if (weaponType == EWeaponType.LIGHT_MACHINE_GUN)
            {
                reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_LMG_CROUCH);
            }
            else if (weaponType == EWeaponType.SHOTGUN)
            {
                reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SHOTGUN_CROUCH);

            }
            else if (weaponType == EWeaponType.SNIPER_RIFLE)
            {
                reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_SNIPER_CROUCH);

            }
            else
            {
                reload_anim = CCharAnimDefs.GetAnimName(ECharAnimations.RELOAD_PISTOL_CROUCH);
            }


        }

        // The clip must exist in the Animation component under this name, because its length is
        // read by indexing even when nothing will play.
        float anim_len = m_CCharacter.gameObject.animation[reload_anim].length;

        // Invisible characters skip both the animation and the wait, so their reload completes
        // without yielding.
        if (m_CCharacter.GetCurrenCharVisMode() != ECharVisualMode.INVISIBLE)
        {
            m_CCharacter.gameObject.animation.CrossFade(reload_anim, 0.3f);
            yield return new WaitForSeconds(anim_len);
        }

        // Runs only after the wait, so anything that checks the weapon during the animation still
        // sees its state from before the reload.
        m_CCharacter.GetWeaponManagerComponent().Reload();
    }
}
