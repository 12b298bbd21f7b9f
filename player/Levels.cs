// The player's part of the level scene files: one level builder, with each level's own objects on top. As Scenes.cs,
// only what the level's scripts look up, bind or need to exist; what the editor made when a level was built (the
// characters by CCharacterCreator.Create, the cover envelopes by CCoverEnvelopesGen from the baked navigation mesh)
// is made here by the same game code. Flat ground, a few crates and walls, small distances: no art.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public static class Levels
{
	const float c_GroundHalfSize = 20.0f;
	const float c_NavHeight = 0.05f;
	const float c_AgentRadius = 0.4f;

	// the demo's levels (never Scene_1_1, whose presence makes the game the full game: CTools.IsDemo)
	public static void Register()
	{
		Register("Scene_0_0", BootCamp);
		Register("Scene_2_4", NoDeal);
		LevelPrefabs.Register();
		Cutscenes.Register();
	}

	// a level scene of that name: the common level with the level's own objects on top
	public static void Register(string sceneName, Action<GameObject> gameplay)
	{
		Engine.RegisterScene(sceneName, () => { Build(gameplay); Scenes.Serialized(); });
	}

	//--------------------------------------------------------------
	// the common level: managers, ground and cover, characters' folder, gameplay folder
	//--------------------------------------------------------------

	static void Build(Action<GameObject> gameplay)
	{
		Scenes.Go(null, "_GeneralManager").AddComponent<CLevelInit>();
		Scenes.Go(null, "_CameraManager").AddComponent<CCameraManager>();
		GameObject ghost = Scenes.Go(null, "_CharDestGhost");
		ghost.AddComponent<CCharDestGhost>();
		ghost.AddComponent<CCoverEnvSilhouette>();
		Scenes.Go(null, "_AI").AddComponent<CComputerBrain>();
		GameObject input = Scenes.Go(null, "_Input");
		input.AddComponent<CInput>();
		input.AddComponent<CControls>();
		Scenes.Go(null, "_Cutscenes").AddComponent<CCutscenesManager>();
		Scenes.Go(null, "_AmbientSounds").AddComponent<CAmbientSoundManager>();
		GameObject audio = Scenes.Go(null, "Audio");
		Scenes.Add<AudioSource>(audio, "AmbientSounds");
		Scenes.Add<AudioSource>(audio, "RadioMusic");
		Scenes.Add<AudioSource>(audio, "RadioTalk");

		GameObject level = Scenes.Go(null, "_Level");
		Block(level, "Ground", new Vector3(0.0f, -0.5f, 0.0f), new Vector3(2.0f * c_GroundHalfSize, 1.0f, 2.0f * c_GroundHalfSize)).m_GrenadeObstacle = false;
		List<Bounds> cover = new List<Bounds>();
		cover.Add(Block(level, "Crate1", new Vector3(4.0f, 0.5f, 3.0f), new Vector3(2.0f, 1.0f, 1.0f)).collider.bounds);
		cover.Add(Block(level, "Crate2", new Vector3(-3.0f, 0.5f, 6.0f), new Vector3(2.0f, 1.0f, 1.0f)).collider.bounds);
		cover.Add(Block(level, "Wall1", new Vector3(-10.0f, 1.25f, 8.0f), new Vector3(6.0f, 2.5f, 0.5f)).collider.bounds);
		Engine.NavMesh = Bake(cover);

		// the graphics' objects: one only with enhanced graphics, one only above the lowest quality, the FPS limiter;
		// a roof that hides while an operator is inside its house (the zone under it)
		Scenes.Go(level, "Foliage").AddComponent<CEnhancedGFXFeature>();
		Scenes.Go(level, "Detail").AddComponent<CQualityDependantAsset>();
		GameObject.Find("_GeneralManager").AddComponent<CFPSLimiter>();
		GameObject roof = Scenes.Add<Renderer>(level, "House1_roof").gameObject;
		roof.transform.position = new Vector3(-8.0f, 3.0f, -4.0f);

		GameObject characters = Scenes.Go(null, "_Characters");
		characters.AddComponent<CCharacterManager>();
		GameObject gameplayRoot = Scenes.Go(null, "_Gameplay");
		CTriggerZone house = Zone(gameplayRoot, "[zone trig] House1", new Vector3(-8.0f, 1.0f, -4.0f), new Vector3(4.0f, 2.0f, 4.0f));
		house.m_UseOnce = false;
		house.m_IsInsideHouse = true;
		house.m_HideGOs = new GameObject[] { roof };
		house.m_ShowGOsOnLeave = new GameObject[] { roof };
		gameplay(gameplayRoot);

		GameObject start = GameObject.Find("_Characters/Operator1");
		CCoverEnvelopesGen.SetParams(1.0f, 1.8f, 1.0f, start);
		CCoverEnvelopesGen.Generate();
		Scenes.Saved(GameObject.Find("_CoverEnvelopes"));
	}

	// a box of the level: ground or cover (cover generator, line of sight, grenade obstacle)
	static CPhysicalLayers Block(GameObject parent, string name, Vector3 center, Vector3 size)
	{
		BoxCollider box = Scenes.Add<BoxCollider>(parent, name);
		box.transform.position = center;
		box.size = size;
		box.gameObject.AddComponent<Renderer>();
		CPhysicalLayers layers = box.gameObject.AddComponent<CPhysicalLayers>();
		layers.m_CoverGenerator = layers.m_CameraLineOfSight = layers.m_GrenadeObstacle = layers.m_CameraCollision = true;
		return layers;
	}

	// the baked navigation mesh, a little above the ground: the ground cut into cells along the edges of the cover (grown
	// by the agent's radius), less the cells that cover takes
	static NavMeshTriangulation Bake(List<Bounds> cover)
	{
		List<float> xs = new List<float> { -c_GroundHalfSize, c_GroundHalfSize };
		List<float> zs = new List<float> { -c_GroundHalfSize, c_GroundHalfSize };
		foreach (Bounds b in cover)
		{
			xs.AddRange(new float[] { b.min.x - c_AgentRadius, b.max.x + c_AgentRadius });
			zs.AddRange(new float[] { b.min.z - c_AgentRadius, b.max.z + c_AgentRadius });
		}
		xs.Sort();
		zs.Sort();
		List<Vector3> vertices = new List<Vector3>();
		List<int> indices = new List<int>();
		for (int x = 0; x + 1 < xs.Count; ++x)
		{
			for (int z = 0; z + 1 < zs.Count; ++z)
			{
				Vector3 center = new Vector3(0.5f * (xs[x] + xs[x + 1]), c_NavHeight, 0.5f * (zs[z] + zs[z + 1]));
				if (xs[x + 1] - xs[x] < 0.001f || zs[z + 1] - zs[z] < 0.001f ||
					cover.Exists(b => Mathf.Abs(center.x - b.center.x) < b.extents.x + c_AgentRadius && Mathf.Abs(center.z - b.center.z) < b.extents.z + c_AgentRadius))
				{
					continue;
				}
				Vector3[] corners = { new Vector3(xs[x], c_NavHeight, zs[z]), new Vector3(xs[x], c_NavHeight, zs[z + 1]),
					new Vector3(xs[x + 1], c_NavHeight, zs[z + 1]), new Vector3(xs[x + 1], c_NavHeight, zs[z]) };
				int[] ids = new int[4];
				for (int i = 0; i < 4; ++i)
				{
					ids[i] = vertices.FindIndex(v => (v - corners[i]).sqrMagnitude < 1e-6f);
					if (ids[i] < 0)
					{
						ids[i] = vertices.Count;
						vertices.Add(corners[i]);
					}
				}
				indices.AddRange(new int[] { ids[0], ids[1], ids[2], ids[0], ids[2], ids[3] });
			}
		}
		NavMeshTriangulation mesh = new NavMeshTriangulation();
		mesh.vertices = vertices.ToArray();
		mesh.indices = indices.ToArray();
		return mesh;
	}

	// a character made as the editor made it (CCharacterCreator.Create), at its place
	public static CCharacter Character(ECharType type, EWeaponList weapon, Vector3 position, int variant = 0)
	{
		GameObject character = CCharacterCreator.Create(type, weapon, variant);
		character.transform.position = position;
		Scenes.Saved(character);
		return character.GetComponent<CCharacter>();
	}

	// a mission objective (CMissionObjective): active from the start in the given level mode (BASIC_TUTORIAL: in any)
	static CMissionObjective Objective(GameObject gameplay, string internalName, bool active, CTransLevelData.ELevelMode mode,
		CMissionObjective.EMissionObjectiveType type = CMissionObjective.EMissionObjectiveType.PRIMARY)
	{
		CMissionObjective objective = Scenes.Add<CMissionObjective>(gameplay, internalName);
		objective.m_ObjectiveInternalName = internalName;
		objective.m_ObjectiveNameTextId = "OBJ_NAME_" + internalName.ToUpper();
		objective.m_ObjectiveDescTextId = "OBJ_DESC_" + internalName.ToUpper();
		objective.m_Active = active;
		objective.m_InitActiveOnMode = mode;
		objective.m_ObjectiveType = type;
		return objective;
	}

	// a trigger zone that operators set off: a cube scaled to the zone, its trigger box, (unseen) renderer and kinematic body
	static CTriggerZone Zone(GameObject gameplay, string name, Vector3 center, Vector3 size)
	{
		BoxCollider box = Scenes.Add<BoxCollider>(gameplay, name);
		box.transform.position = center;
		box.transform.localScale = size;
		box.isTrigger = true;
		box.gameObject.AddComponent<Renderer>();
		box.gameObject.AddComponent<Rigidbody>().isKinematic = true;   // so that the characters' colliders set it off
		CTriggerZone zone = box.gameObject.AddComponent<CTriggerZone>();
		zone.m_InitedBy = ETriggerStarterType.OPERATOR;
		return zone;
	}

	// a dialog (CIngameDialog) of text ids of the string table
	static CIngameDialog Dialog(GameObject gameplay, string internalName, bool playOnLevelInit, params string[] textIds)
	{
		CIngameDialog dialog = Scenes.Add<CIngameDialog>(gameplay, "[Dialog] " + internalName);
		dialog.m_InternalName = internalName;
		dialog.m_PlayOnLevelInit = playOnLevelInit;
		dialog.m_DialogTextIds = textIds;
		return dialog;
	}

	// the way out: the mission's exit zone, marked on the datapad's map; all operators in it, with no enemy up within
	// 10 m (else the zone says so and waits), complete its objective and win the mission
	static CTriggerZone ExitZone(GameObject gameplay, Vector3 center, string objective)
	{
		CTriggerZone zone = Zone(gameplay, "[zone trig] Move to Exit Zone", center, new Vector3(4.0f, 2.0f, 4.0f));
		zone.m_InitedBy = ETriggerStarterType.ALL_OPERATORS;
		zone.ActivatesWithNoActiveEnemies = true;
		zone.m_RunEventsOnInit = new EGameEvent[] { EGameEvent.OBJECTIVE_COMPLETED, EGameEvent.CONTROL_EVENT };
		zone.m_RunEventsOnInitPar = new string[] { objective, "EndZoneReached" };
		Dialog(gameplay, "DlgNeedToKillEnemies", false, "DLG_NEED_TO_KILL_ENEMIES");
		zone.m_CreatePOI = true;
		zone.m_POIText = "POI_EXIT_ZONE";
		Scenes.Go(zone.gameObject, "Target_Particle");
		return zone;
	}

	//--------------------------------------------------------------
	// Scene_0_0: Boot Camp (mission 1 the basic tutorial, mission 2 the XP zones)
	//--------------------------------------------------------------

	static void BootCamp(GameObject gameplay)
	{
		// the tutorial wakes Operator2, Terrorist1 and Terrorist2 (the XP training wakes the operators: CCharacter)
		for (int i = 0; i < 4; ++i)
		{
			Character(ECharType.OPERATOR, EWeaponList.WEAP_M4A1_CARBINE, new Vector3(1.5f * i, 0.0f, 0.0f)).m_StartInSleepMode = i > 0;
		}
		for (int i = 0; i < 3; ++i)
		{
			Character(ECharType.TERRORIST, EWeaponList.WEAP_AK74, new Vector3(-4.0f + 4.0f * i, 0.0f, 14.0f)).m_StartInSleepMode = i < 2;
		}

		// the range's shooter, whose shots and reloads are heard in the tutorial's first stages (its clip loops)
		GameObject shooter = Scenes.Go(gameplay, "NPC_BootCampShooter");
		AnimationClip firing = new AnimationClip();
		firing.length = 11.0f;
		firing.wrapMode = WrapMode.Loop;
		shooter.AddComponent<Animation>().AddClip(firing, "F_firing_soldier1");
		shooter.animation.Play("F_firing_soldier1");
		CNPCBootCampShooter range = shooter.AddComponent<CNPCBootCampShooter>();
		range.m_ShootSound = new AudioClip();
		range.m_ReloadInSound = new AudioClip();
		range.m_ReloadOutSound = new AudioClip();

		CTransLevelData.ELevelMode tutorial = CTransLevelData.ELevelMode.BASIC_TUTORIAL;
		GameObject.Find("_GeneralManager").GetComponent<CLevelInit>().m_ShowTutorialHints = true;
		gameplay.AddComponent<CTutorialFlow>();
		Objective(gameplay, "Obj_TakeCover", false, tutorial);   // CTutorialFlow activates it (a BASIC_TUTORIAL objective shows in any mode)
		Objective(gameplay, "Obj_Reload", false, tutorial);
		Objective(gameplay, "Obj_TerminateEnemies", false, tutorial);
		Objective(gameplay, "Obj_HealMarco", false, tutorial);
		Dialog(gameplay, "Dlg_Tut1", false, "DLG_TUT_1_1", "DLG_TUT_1_2");   // CTutorialFlow plays it
		Dialog(gameplay, "Dlg_Tut3", false, "DLG_TUT_3_1");
		Dialog(gameplay, "Dlg_Tut4", false, "DLG_TUT_4_1");
		Dialog(gameplay, "Dlg_Tut6", false, "DLG_TUT_6_1");

		Objective(gameplay, "Obj_GatherXP", true, CTransLevelData.ELevelMode.EXP_ZONES);
		// the XP training: two enemies that CLevelInit spawns, two XP spots, each shows its marker once taken
		for (int i = 0; i < 2; ++i)
		{
			CCharacter enemy = Character(ECharType.TERRORIST, EWeaponList.WEAP_AK74, new Vector3(-6.0f + 12.0f * i, 0.0f, 18.0f));
			enemy.m_StartInSleepMode = true;
			enemy.m_SpawnGroupName = "GatherXPSpawnGrp";
			CTriggerZone spot = Zone(gameplay, "[zone trig] XP Spot" + (i + 1), new Vector3(3.0f - 9.0f * i, 1.0f, 4.0f), new Vector3(2.0f, 2.0f, 2.0f));
			spot.m_ActiveInLevelmode = CTransLevelData.ELevelMode.EXP_ZONES;
			spot.m_RunEventsOnInit = new EGameEvent[] { EGameEvent.ACTIVATE_XP_GAIN_SPOT };
			spot.m_RunEventsOnInitPar = new string[] { "25" };
			spot.m_ValueStorage = Scenes.Go(gameplay, "XP Spot" + (i + 1) + " Taken");
			spot.m_ValueStorage.SetActive(false);
		}
		Objective(gameplay, "Obj_BootCampExit", true, CTransLevelData.ELevelMode.EXP_ZONES);
		ExitZone(gameplay, new Vector3(0.0f, 1.0f, -12.0f), "Obj_BootCampExit").m_ActiveInLevelmode = CTransLevelData.ELevelMode.EXP_ZONES;
	}

	//--------------------------------------------------------------
	// Scene_2_4: Operation No Deal, mission 4 (the demo's mission); Terrorist16 stands at the gate that the demo leaves
	// out (CCharacter)
	//--------------------------------------------------------------

	public static void NoDeal(GameObject gameplay)
	{
		for (int i = 0; i < 4; ++i)
		{
			Character(ECharType.OPERATOR, EWeaponList.WEAP_M4A1_CARBINE, new Vector3(1.5f * i, 0.0f, 0.0f));
		}
		// two guards in the yard, one by the crates (a short walk from the squad); the others sleep in the compound until
		// the mission wakes them
		Vector3[] guards = { new Vector3(-2.0f, 0.0f, 10.0f), new Vector3(2.0f, 0.0f, 10.0f), new Vector3(6.5f, 0.0f, 3.5f) };
		for (int i = 1; i <= 16; ++i)
		{
			Character(ECharType.TERRORIST, EWeaponList.WEAP_AK74, i <= 3 ? guards[i - 1] : new Vector3(-16.0f + 2.0f * i, 0.0f, 19.0f)).m_StartInSleepMode = i > 3;
		}

		CTransLevelData.ELevelMode any = CTransLevelData.ELevelMode.NOT_DEF;
		Objective(gameplay, "Obj_NoDealEliminate", true, any);
		Objective(gameplay, "Obj_NoDealExit", true, any);
		Dialog(gameplay, "Dlg_NoDeal_Start", true, "DLG_2_4_START_1", "DLG_2_4_START_2");
		BoxCollider box = Scenes.Add<BoxCollider>(gameplay, "LootBox1");
		box.transform.position = new Vector3(-1.0f, 0.0f, 1.0f);
		box.center = new Vector3(0.0f, 0.3f, 0.0f);
		box.size = new Vector3(0.6f, 0.6f, 0.6f);
		box.gameObject.AddComponent<Renderer>();
		box.gameObject.AddComponent<CLootBox>();
		// the guards down (no enemy up: CEnemyRemovedEvent), the first objective is done; the exit lies past their yard
		CEnemyRemovedEvent guardsDown = Scenes.Add<CEnemyRemovedEvent>(gameplay, "[kill trig] Guards");
		guardsDown.m_IsActive = true;
		guardsDown.m_RunEventsOnInit = new EGameEvent[] { EGameEvent.OBJECTIVE_COMPLETED };
		guardsDown.m_RunEventsOnInitPar = new string[] { "Obj_NoDealEliminate" };
		ExitZone(gameplay, new Vector3(0.0f, 1.0f, 14.0f), "Obj_NoDealExit");
		GeneratedMissions(gameplay);
	}

	// the mission generator's missions of the map (CLevelInit looks these four up by name; a generated mission switches the
	// rest of _Gameplay off): each holds its type's objective, inactive until its mission runs. The enemies down win a
	// search and destroy or a hold of the position (around the start), the exit zone an escape (behind the start) or a
	// move through (past the guards)
	static void GeneratedMissions(GameObject gameplay)
	{
		GameObject defs = Scenes.Go(Scenes.Go(gameplay, "_GeneratedMissions"), "MissionDefs");
		string[] names = { "TestMissionKillTerrorist1", "TestMissionHoldPos1", "TestMissionEscape1", "TestMissionMoveThru1" };
		EGeneratedMissionType[] types = { EGeneratedMissionType.SEARCH_AND_DESTROY, EGeneratedMissionType.HOLD_POSITION,
			EGeneratedMissionType.ESCAPE_AND_EVASION, EGeneratedMissionType.MOVE_THROUGH };
		string[] objectives = { "Obj_GenEliminate", "Obj_GenHold", "Obj_GenExit", "Obj_GenExit" };
		for (int i = 0; i < 4; ++i)
		{
			CGeneratedMissionDef def = Scenes.Add<CGeneratedMissionDef>(defs, names[i]);
			def.m_MissionType = types[i];
			Objective(def.gameObject, objectives[i], true, CTransLevelData.ELevelMode.NOT_DEF);
			if (i < 2)
			{
				CEnemyRemovedEvent enemiesDown = Scenes.Add<CEnemyRemovedEvent>(def.gameObject, "[kill trig] Enemies");
				enemiesDown.m_IsActive = true;
				enemiesDown.m_RunEventsOnInit = new EGameEvent[] { EGameEvent.OBJECTIVE_COMPLETED, EGameEvent.CONTROL_EVENT };
				enemiesDown.m_RunEventsOnInitPar = new string[] { objectives[i], "EndZoneReached" };
			}
			else
			{
				ExitZone(def.gameObject, new Vector3(0.0f, 1.0f, i == 2 ? -12.0f : 14.0f), objectives[i]);
			}
			if (i == 1)
			{
				def.m_MoveZone = Zone(def.gameObject, "[zone trig] Hold Position", Vector3.zero, new Vector3(8.0f, 2.0f, 8.0f));
			}
			foreach (Transform child in def.transform)
			{
				child.gameObject.SetActive(false);
			}
		}
	}
}
