// The player's part of the prefab files that a level loads (see Prefabs.cs): characters' models and parts, weapons,
// cameras, cover envelopes. Only the GameObjects, components and inspector values the scripts look up, bind or need.
// Art stays a blank placeholder.
using System;
using UnityEngine;

public static class LevelPrefabs
{
	public static void Register()
	{
		// each model and the material of its body (CCharVisAdjust tells the terrorists' variants by it); the light
		// soldier model is the cover silhouettes' (CCoverEnvSilhouette)
		string[] models = { "Soldier_Anim", "Soldier_Anim_LOD", "NigerSoldier_Anim", "PKKsoldier", "Worker_Terrorist_Yellow_Set", "BossSet" };
		string[] bodies = { "Ralvebex_Soldier", "Ralvebex_Soldier", "Ralvebex_NigerSoldier", "Ralvebex_PKK", "Ralvebex_TeroristWorker_Yellow", "Ralvebex_Boss" };
		for (int i = 0; i < models.Length; ++i)
		{
			string name = models[i];
			string body = bodies[i];
			Prefabs.Register("Prefabs/Characters/" + name, () => Model(name, body));
		}
		Prefabs.Register("Prefabs/Characters/RagdollTemplate", Ragdoll);
		Prefabs.Register("Prefabs/Characters/Soldier_shadow_fixed", () => Scenes.Add<Renderer>(null, "Soldier_shadow_fixed").gameObject);
		Prefabs.Register("Prefabs/Characters/ActionCameras", ActionCameras);
		Prefabs.Register("Prefabs/Characters/BodyTarget", () => Scenes.Add<CCharBodyTarget>(null, "BodyTarget").gameObject);
		Prefabs.Register("Prefabs/Covering/CoverEnvelope", CoverEnvelope);
		Prefabs.Register("Prefabs/Particles/Explosion", () => Scenes.Add<ParticleSystem>(null, "Explosion").gameObject);
		Prefabs.Register("Prefabs/Props/GrenadeModel", () => { GameObject grenade = Scenes.Add<Renderer>(null, "GrenadeModel").gameObject; grenade.AddComponent<CGrenade>(); return grenade; });
		foreach (string particles in new string[] { "HitBlood", "HitDust" })
		{
			string name = particles;
			Prefabs.Register("Prefabs/Particles/" + name, () => Scenes.Add<ParticleEmitter>(null, name).gameObject);
		}
		Prefabs.Register("Prefabs/Cameras/CameraStrategy_PC", StrategyCamera);
		foreach (string map in new string[] { "MapCamera", "MapCamera_PC", "MapCameraEnh_PC" })
		{
			Prefabs.Register("Prefabs/LevelEssentials/" + map, MapCamera);
		}
		int[] magazines = { 7, 30, 8, 10, 100, 75, 10, 30, 30, 30 };
		foreach (EWeaponList weapon in Enum.GetValues(typeof(EWeaponList)))
		{
			EWeaponList each = weapon;
			Prefabs.Register(CWeaponList.GetWeaponResPath(weapon), () => Weapon(each, magazines[(int)each]));
		}
		LevelGUI.Register();
	}

	//--------------------------------------------------------------
	// characters: the model with its parts and bones (CCharacterCreator adds the scripts), the ragdoll's bodies
	//--------------------------------------------------------------

	static readonly string[] s_Bones =
	{
		"Hips", "Hips/Spine", "Hips/Spine/Spine1", "Hips/Spine/Spine1/Spine2", "Hips/Spine/Spine1/Spine2/Neck", "Hips/Spine/Spine1/Spine2/Neck/Head",
		"Hips/Spine/Spine1/Spine2/LeftShoulder", "Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm",
		"Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm", "Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm/LeftHand",
		"Hips/Spine/Spine1/Spine2/RightShoulder", "Hips/Spine/Spine1/Spine2/RightShoulder/RightArm",
		"Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm", "Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm/RightHand",
		"Hips/LeftUpLeg", "Hips/LeftUpLeg/LeftLeg", "Hips/RightUpLeg", "Hips/RightUpLeg/RightLeg"
	};
	// each bone's place in its parent (a standing man about 1.8 m tall)
	static readonly Vector3[] s_BonePlaces =
	{
		new Vector3(0.0f, 1.0f, 0.0f), new Vector3(0.0f, 0.1f, 0.0f), new Vector3(0.0f, 0.15f, 0.0f), new Vector3(0.0f, 0.15f, 0.0f),
		new Vector3(0.0f, 0.15f, 0.0f), new Vector3(0.0f, 0.1f, 0.0f),
		new Vector3(-0.1f, 0.1f, 0.0f), new Vector3(-0.1f, 0.0f, 0.0f), new Vector3(-0.25f, 0.0f, 0.0f), new Vector3(-0.25f, 0.0f, 0.0f),
		new Vector3(0.1f, 0.1f, 0.0f), new Vector3(0.1f, 0.0f, 0.0f), new Vector3(0.25f, 0.0f, 0.0f), new Vector3(0.25f, 0.0f, 0.0f),
		new Vector3(-0.1f, -0.05f, 0.0f), new Vector3(0.0f, -0.45f, 0.0f), new Vector3(0.1f, -0.05f, 0.0f), new Vector3(0.0f, -0.45f, 0.0f)
	};

	static GameObject Model(string name, string body)
	{
		GameObject model = Scenes.Go(null, name);
		model.AddComponent<Animation>();
		Material material = new Material(Shader.Find("Diffuse"));
		material.name = body;
		Scenes.Add<Renderer>(model, "Body").material = material;
		Scenes.Add<Renderer>(model, "Heads");
		Scenes.Add<Renderer>(model, "Helmet");
		Skeleton(model);
		return model;
	}

	static void Skeleton(GameObject model)
	{
		for (int i = 0; i < s_Bones.Length; ++i)
		{
			int slash = s_Bones[i].LastIndexOf('/');
			Transform parent = slash < 0 ? model.transform : model.transform.Find(s_Bones[i].Substring(0, slash));
			GameObject bone = Scenes.Go(parent.gameObject, s_Bones[i].Substring(slash + 1));
			bone.transform.localPosition = s_BonePlaces[i];
		}
	}

	// the ragdoll's bodies on the bones that the scripts push (CRagdollCreator copies them onto a new character)
	static GameObject Ragdoll()
	{
		GameObject ragdoll = Scenes.Go(null, "RagdollTemplate");
		Skeleton(ragdoll);
		foreach (string bone in new string[] { "Hips", "Hips/Spine/Spine1", "Hips/Spine/Spine1/Spine2", "Hips/Spine/Spine1/Spine2/Neck/Head" })
		{
			ragdoll.transform.Find(bone).gameObject.AddComponent<Rigidbody>();
		}
		return ragdoll;
	}

	// the action cameras that CCharacter puts on a character, behind his shoulders (the run camera behind his back, where
	// CCharActionCameras moves its pivot to the spine); inactive, as CCharacter parents it before it wakes
	static GameObject ActionCameras()
	{
		GameObject cams = Scenes.Go(null, "ActionCameras", false);
		Scenes.Add<Camera>(Scenes.Go(cams, "RunCameraPivot"), "RunCamera").transform.localPosition = new Vector3(0.0f, 0.5f, -2.5f);
		string[] names = { "ShootLeftShoulderCamera", "ShootRightShoulderCamera", "ShootLeftShoulderStandCamera",
			"ShootRightShoulderStandCamera", "ShootAroundCornerLeft", "ShootAroundCornerRight", "ShootOverObstacleLeft", "ShootOverObstacleRight" };
		for (int i = 0; i < names.Length; ++i)
		{
			float side = (i % 2 == 0 ? -0.6f : 0.6f) * (i == 4 || i == 5 ? 2.0f : 1.0f);   // the corner cameras out past the corner
			float height = i >= 2 && i < 6 ? 1.8f : 1.3f;                                   // the stand and corner ones at a standing man's
			Scenes.Add<Camera>(cams, names[i]).transform.localPosition = new Vector3(side, height, -1.2f);
		}
		cams.AddComponent<CCharActionCameras>();
		return cams;
	}

	static GameObject Weapon(EWeaponList weapon, int magazine)
	{
		string path = CWeaponList.GetWeaponResPath(weapon);
		GameObject go = Scenes.Add<Renderer>(null, path.Substring(path.LastIndexOf('/') + 1)).gameObject;
		CWeaponData data = go.AddComponent<CWeaponData>();
		data.m_WeaponType = CWeaponList.GetWeaponTypeForListEntry(weapon);
		data.m_MaxAmmo = magazine;
		data.m_WeaponDisplayName = "WEAPON_NAME_" + go.name.ToUpper();
		data.m_ShotSound = new AudioClip();
		data.m_SilencedShotSound = new AudioClip();
		Scenes.Go(go, "Nozzle").transform.localPosition = new Vector3(0.0f, 0.0f, 0.6f);
		Scenes.Add<CWeaponFlash>(go, "Flash").gameObject.AddComponent<ParticleSystem>();
		go.AddComponent<BoxCollider>().enabled = false;   // a dead man's weapon falls (CCharWeaponManager.ReleaseWeapon)
		go.AddComponent<Rigidbody>().isKinematic = true;
		return go;
	}

	//--------------------------------------------------------------
	// cover: an envelope's horizontal plane (what a tap hits) and vertical plane, as CCoverEnvelopesGen shapes them
	//--------------------------------------------------------------

	static GameObject CoverEnvelope()
	{
		GameObject envelope = Scenes.Go(null, "CoverEnvelope");
		envelope.AddComponent<CCoverEnvelope>();
		foreach (string plane in new string[] { "HorizontalCoverPlane", "VerticalCoverPlane" })
		{
			GameObject go = Scenes.Add<BoxCollider>(envelope, plane).gameObject;
			go.GetComponent<BoxCollider>().size = plane == "HorizontalCoverPlane" ? new Vector3(1.0f, 0.02f, 1.0f) : new Vector3(1.0f, 1.0f, 0.02f);
			go.GetComponent<BoxCollider>().isTrigger = true;
			go.layer = LayerMask.NameToLayer("CoverEnvelope");
			go.AddComponent<Renderer>();
			go.AddComponent<CPhysicalLayers>().m_CoverEnvelope = true;
		}
		return envelope;
	}

	//--------------------------------------------------------------
	// cameras
	//--------------------------------------------------------------

	// the datapad's camera over the level
	static GameObject MapCamera()
	{
		GameObject cam = Scenes.Add<Camera>(null, "MapCamera").gameObject;
		cam.AddComponent<AudioListener>();
		cam.AddComponent<CCameraMap>();
		return cam;
	}

	static GameObject StrategyCamera()
	{
		GameObject cam = Scenes.Go(null, "CameraStrategy");
		Scenes.Add<Camera>(cam, "Camera");
		Scenes.Add<Camera>(cam, "CameraEnh");
		Scenes.Add<Camera>(cam, "GhostOverlayCamera");
		Scenes.Add<AudioListener>(cam, "AudioListener");
		CCameraStrategy strategy = cam.AddComponent<CCameraStrategy>();
		strategy.m_PositionFromPivot = new Vector3(0.0f, 12.0f, -9.0f);
		strategy.m_PositionFromPivotIndoor = new Vector3(0.0f, 8.0f, -6.0f);
		return cam;
	}
}
