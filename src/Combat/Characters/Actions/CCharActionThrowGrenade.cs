/*
 * Throws a grenade as a coroutine. The animation component supplies the clip, release time, hand,
 * speed and whether to hide the weapon, and the clip is cross-faded with all other animations
 * stopped. At the release time a grenade prefab with a trail is spawned at the hand and thrown at
 * the action destination. The coroutine ends once the speed-adjusted clip has finished, when the
 * weapon is shown again.
 */
using UnityEngine;
using System.Collections;

public class CCharActionThrowGrenade : MonoBehaviour
{
    public IEnumerator PeformAction(CCharacter m_CCharacter, CCoverEnvelope envelope, TCharAction action)
    {
        bool uses_right_hand = true;
        float throw_time = 0.0f;
        float anim_speed_adjust = 0.0f;

        m_CCharacter.GetAIComponent().SetLastTarget(action.TargetCharacter);

        bool hide_weapon;
        // The envelope is passed by ref, so the facing check below uses whatever value this call
        // leaves in it.
        string throw_anim = m_CCharacter.GetAnimationComponent().GetThrowGrenadeAnim(ref envelope, action.Destination, out throw_time, out uses_right_hand, out anim_speed_adjust, out hide_weapon, m_CCharacter);
		
		if (m_CCharacter.GetCharType() == ECharType.TERRORIST)
		{
			yield return new WaitForSeconds(0.5f);
			CCameraManager.GetStrategyCamera().FocusOnShootAction(m_CCharacter.transform.position, action.Destination);
		}

        animation[throw_anim].speed = (anim_speed_adjust);
        float anim_len = animation[throw_anim].length;
        // The clip length is divided by the playback speed: a 2 s clip at speed 1.25 ends 1.6 s
        // from now.
        float anim_end_time = Time.time + anim_len / anim_speed_adjust;

        m_CCharacter.GetWeaponManagerComponent().ShowWeapon(!hide_weapon);

        animation.CrossFade(throw_anim, 0.3f, PlayMode.StopAll);

        if(envelope == null) m_CCharacter.GetMovementComponent().FaceTarget(action.Destination);

        yield return new WaitForSeconds(throw_time);

        // create a grenade
        GameObject grenade = (GameObject)Instantiate(Resources.Load("Prefabs/Props/GrenadeModel"));
        grenade.transform.position = m_CCharacter.GetCurrHandPos(uses_right_hand);
        grenade.GetComponent<CGrenade>().Throw(action.Destination, action.Parameter);

        GameObject grenadeTrail = (GameObject)Instantiate(Resources.Load("Prefabs/VisualEffects/GrenadeTrail"));
        grenadeTrail.transform.parent = grenade.transform;
        grenadeTrail.transform.localPosition = Vector3.zero;
        grenade.GetComponent<CGrenade>().SetTrailGO(grenadeTrail);

        // wait until the animation is done
        while (Time.time < anim_end_time)
        {
            yield return 0;
        }

        m_CCharacter.GetWeaponManagerComponent().ShowWeapon(true);
    }
}
