using UnityEngine;

// The objects a level holds when it starts (objects added later are not in it).
public class CObjectList
{
    private static ParticleSystem[] s_ParticleSystems = new ParticleSystem[0];

    public static void StoreObjects()
    {
        s_ParticleSystems = Object.FindObjectsOfType(typeof(ParticleSystem)) as ParticleSystem[];
    }

    public static ParticleSystem[] GetParticleSystems()
    {
        return s_ParticleSystems;
    }

    public static void ResetStaticVars()
    {
        s_ParticleSystems = new ParticleSystem[0];
    }
}
