/*
 * Adds one body part per listed bone: a sphere collider whose name, bone path and radius come from
 * three parallel arrays at the same index. Bones the rig lacks are skipped. A bone that already
 * has its BodyPart_ child is left alone, so calling Create twice adds no duplicates.
 */
using UnityEngine;

// Gives a character its hit zones: a body part collider (CBodyPartCollider, on the body part physical layer) on each limb bone it has.
public class CBodyPartsCreator
{
    private const string c_Spine = "Hips/Spine/Spine1/Spine2";

    private static readonly string[] s_BonePaths =
    {
        c_Spine + "/Neck/Head", c_Spine,
        c_Spine + "/LeftShoulder/LeftArm", c_Spine + "/LeftShoulder/LeftArm/LeftForeArm",
        c_Spine + "/RightShoulder/RightArm", c_Spine + "/RightShoulder/RightArm/RightForeArm",
        "Hips/LeftUpLeg", "Hips/LeftUpLeg/LeftLeg", "Hips/RightUpLeg", "Hips/RightUpLeg/RightLeg"
    };
    private static readonly string[] s_PartNames =
    {
        "head", "chest", "leftArm", "leftForeArm", "rightArm", "rightForeArm", "leftThigh", "leftCalf", "rightThigh", "rightCalf"
    };
    /// <summary>
    /// Each radius belongs to the bone path and part name at the same index, so all three arrays
    /// must keep one order and length.
    /// </summary>
    private static readonly float[] s_Radii = { 0.13f, 0.2f, 0.08f, 0.07f, 0.08f, 0.07f, 0.11f, 0.09f, 0.11f, 0.09f };

    //-------------------------------------------------------------------
    public static void Create(GameObject character)
    {
        for (int i = 0; i < s_BonePaths.Length; i++)
        {
            Transform bone = character.transform.Find(s_BonePaths[i]);
            if (bone == null || bone.Find("BodyPart_" + s_PartNames[i]) != null)
            {
                continue;
            }

            GameObject part = new GameObject("BodyPart_" + s_PartNames[i]);
            part.transform.parent = bone;
            // Placed at the bone's origin and parented to it, so the sphere moves with the
            // animated bone.
            part.transform.localPosition = Vector3.zero;

            part.AddComponent<SphereCollider>().radius = s_Radii[i];
            part.AddComponent<CBodyPartCollider>().m_BodyPartName = s_PartNames[i];
            part.AddComponent<CPhysicalLayers>().m_BodyPart = true;
        }
    }
}
