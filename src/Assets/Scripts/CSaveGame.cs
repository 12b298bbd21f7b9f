/*
 * Serialises the running level into one XML document rooted at SaveGame, in a fixed order: globals
 * and camera, each side's AI visibility memory, characters, triggers, objectives, mortars, then
 * stats and conditions. Scene objects are written by name, by full scene path or by a path below
 * _Gameplay, never as references, so renaming or moving an object changes what is stored for it.
 * On a computer build outside the editor the XML is gzipped; otherwise it is written as plain
 * text.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Ionic.Zlib;

// Writes the save that CLoadGame reads: persistentDataPath/savegame.sav (gzipped XML) on a computer player,
// savegame.xml otherwise. One element a value; characters, triggers and objectives in container elements.
public class CSaveGame
{
    private const string c_SaveName = "savegame";

    /// <summary>
    /// Both variants sit in the same folder, e.g. compressed gives
    /// &lt;persistentDataPath&gt;/savegame.sav and plain gives
    /// &lt;persistentDataPath&gt;/savegame.xml.
    /// </summary>
    private static string GetSavePath(bool compressed)
    {
        return Application.persistentDataPath + "/" + c_SaveName + (compressed ? ".sav" : ".xml");
    }

    /// <summary>
    /// Returns false in the editor even on a computer, so editor runs always produce the plain .xml
    /// file.
    /// </summary>
    private static bool UseCompressedSave()
    {
        return CTools.PlayedOnComputer() && !Application.isEditor;
    }

    //-------------------------------------------------------------------------
    public static void ClearSave()
    {
        // Both possible files are removed, since which one exists depends on the kind of build
        // that last saved.
        foreach (string path in new string[] { GetSavePath(true), GetSavePath(false) })
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }

    public static void Save(bool showInfo)
    {
        // Nothing is written outside a playable level or without an active character; the flyout
        // text at the end needs that character as well.
        if (!CLevelInit.IsPlayableLvl() || CCharacterManager.GetActiveChar() == null)
        {
            return;
        }

        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        settings.IndentChars = "  ";
        settings.NewLineChars = "\r\n";

        // FileMode.Create replaces any earlier file of that name; UseCompressedSave gives the same
        // answer every time within a run, so the path here and the wrapping below agree.
        Stream stream = new FileStream(GetSavePath(UseCompressedSave()), FileMode.Create);
        if (UseCompressedSave())
        {
            // The gzip stream wraps the file stream, so everything the writer produces is
            // compressed, and closing the gzip stream closes the file as well.
            stream = new GZipStream(stream, CompressionMode.Compress);
        }

        // Disposing the writer at the end of this block flushes its buffered XML into the stream
        // before the stream is closed.
        using (XmlWriter writer = XmlWriter.Create(stream, settings))
        {
            writer.WriteStartElement("SaveGame");
            WriteGlobals(writer);
            // The same block shape is written twice, once per side's visibility table, told apart
            // only by the element name and its prefixed children.
            WriteGeneralAIData(writer, "GeneralAIData_PlrChar", CCharacterManager.Get_PlayerGlobalVisibility());
            WriteGeneralAIData(writer, "GeneralAIData_OpChar", CCharacterManager.Get_OpponentGlobalVisibility());
            WriteCharacters(writer);
            WriteTriggers(writer);
            WriteObjectives(writer);
            WriteMortars(writer);
            WriteStatsAndConditions(writer);
            writer.WriteEndElement();
        }
        // The writer was created without CloseOutput, so it leaves the stream open; this Close
        // finishes the gzip data and releases the file.
        stream.Close();

        Debug.Log(" *** GAME SAVED **** " + GetSavePath(UseCompressedSave()));

        if (showInfo)
        {
            CGUIFlyOutText.CreateFlyOutText(CCharacterManager.GetActiveChar(), CText.GetText("ANNOUNCEMENT_GAME_SAVED"), CGUIFlyOutText.EFlyOutTextType.INFO_TEXT, 1.0f);
        }
    }

    //-------------------------------------------------------------------------
    private static void Write(XmlWriter writer, string name, object value)
    {
        // Booleans become lower-case "true"/"false" because bool.ToString gives "True"/"False";
        // every other value goes through ToString, so enums are written by member name and a null
        // value would throw, which is why callers swap nulls for strings first.
        string str = (value is bool) ? ((bool)value ? "true" : "false") : value.ToString();
        writer.WriteElementString(name, str);
    }

    private static string GetCharName(CCharacter chr)
    {
        // Unity's bool conversion also counts a destroyed character as missing, so both an unset
        // and a destroyed character give "null".
        return chr ? chr.name : "null";
    }

    // path below _Gameplay, as CMissionObjective/CKillTrigger find them again
    private static string GetGameplayPath(GameObject go)
    {
        string path = CTools.GetObjectScenePath(go);
        // E.g. "_Gameplay/Objectives/Obj1" becomes "Objectives/Obj1", while a path not starting
        // with "_Gameplay/" is kept whole.
        return path.StartsWith("_Gameplay/") ? path.Substring("_Gameplay/".Length) : path;
    }

    private static void WriteGlobals(XmlWriter writer)
    {
        Write(writer, "CurrentCamp", CLevelInit.GetCurrCampaignIdx());
        // the main menu's numbering, which Continue hands to CGUIMainMenu.LoadGame: boot camp mission k+1 is Scene_0_k
        int lvl = CLevelInit.GetCurrLevelIdx();
        // Traced: campaign 0 with level index 2 saves 3, index 0 saves 0; in campaign 1 index 2
        // saves 2.
        Write(writer, "CurrentLvl", CLevelInit.GetCurrCampaignIdx() == 0 && lvl > 0 ? lvl + 1 : lvl);
        if (CLevelInit.IsGeneratedMission())
        {
            // Only generated missions get this element, so its absence marks an ordinary level.
            Write(writer, "GeneratedMissionType", CLevelInit.GetGeneratedMissionType());
        }

        Write(writer, "ActiveCharIdx", CCharacterManager.GetActiveCharIdx());
        Write(writer, "CurrentTurn", CTurnManager.GetCurrentTurn());
        Write(writer, "TutorialStage", CTutorial.GetCurrTutorialStage());

        // The strategy camera is stored as its pivot position, pivot angle, rotation quaternion,
        // field of view and mode, each a separate element.
        CCameraStrategy cam = CCameraManager.GetStrategyCamera();
        Vector3 pivotPos = cam.GetPivotPosition();
        Quaternion camRot = cam.GetCameraRot();
        Write(writer, "CameraPosX", pivotPos.x);
        Write(writer, "CameraPosY", pivotPos.y);
        Write(writer, "CameraPosZ", pivotPos.z);
        Write(writer, "CameraAngle", cam.GetPivotRotation());
        Write(writer, "CameraRotX", camRot.x);
        Write(writer, "CameraRotY", camRot.y);
        Write(writer, "CameraRotZ", camRot.z);
        Write(writer, "CameraRotW", camRot.w);
        Write(writer, "CameraFOW", cam.GetCameraComponent().fieldOfView);
        Write(writer, "CameraMode", cam.GetCameraMode());
    }

    // the text of the container element is the character's name (mixed content: no empty child may follow)
    private static void WriteGeneralAIData(XmlWriter writer, string element, Dictionary<CCharacter, TCharacterVisGlobal> visibility)
    {
        // Entries whose character is destroyed or null are skipped, so no container starts with an
        // empty name.
        foreach (KeyValuePair<CCharacter, TCharacterVisGlobal> entry in visibility)
        {
            if (!entry.Key)
            {
                continue;
            }
            writer.WriteStartElement(element);
            writer.WriteString(entry.Key.name);
            Write(writer, element + "_LastTurnSeen", entry.Value.LastTurnSeen);
            Write(writer, element + "_LastKnownPositionX", entry.Value.LastKnownPosition.x);
            Write(writer, element + "_LastKnownPositionY", entry.Value.LastKnownPosition.y);
            Write(writer, element + "_LastKnownPositionZ", entry.Value.LastKnownPosition.z);
            // A null enemy list writes no SeenByEnemies children; otherwise each living enemy adds
            // one repeated element holding its name.
            if (entry.Value.SeenByEnemies != null)
            {
                foreach (CCharacter seenBy in entry.Value.SeenByEnemies)
                {
                    if (seenBy)
                    {
                        Write(writer, element + "_SeenByEnemies", seenBy.name);
                    }
                }
            }
            writer.WriteEndElement();
        }
    }

    private static void WriteCharacters(XmlWriter writer)
    {
        // One Character element per living entry of the character manager's list, each a flat run
        // of named values.
        writer.WriteStartElement("Characters");
        foreach (CCharacter chr in CCharacterManager.GetAllCharsList())
        {
            if (!chr)
            {
                continue;
            }
            CCharData data = chr.GetCharDataComponent();
            CCharAI ai = chr.GetAIComponent();
            CCharVisAdjust vis = chr.GetVisAdjustComponent();
            CCharWeaponManager weapon = chr.GetWeaponManagerComponent();
            CCoverEnvelope coverEnv = chr.GetMovementComponent().GetCurrCoverEnv();

            writer.WriteStartElement("Character");
            Write(writer, "CharName", chr.name);
            Write(writer, "CharAP", data.GetCurrAP());
            Write(writer, "CharHP", (int)data.GetHP());
            Write(writer, "CharPosX", chr.transform.position.x);
            Write(writer, "CharPosY", chr.transform.position.y);
            Write(writer, "CharPosZ", chr.transform.position.z);
            Write(writer, "CharRotX", chr.transform.rotation.x);
            Write(writer, "CharRotY", chr.transform.rotation.y);
            Write(writer, "CharRotZ", chr.transform.rotation.z);
            Write(writer, "CharRotW", chr.transform.rotation.w);
            Write(writer, "CharVisVariant", vis.m_CharVariant);
            Write(writer, "CharVisHeadCover", vis.GetHeadCover());
            Write(writer, "CharVisTextureVariant", vis.GetTextureVariant());
            // A null group name becomes an empty string because Write calls ToString on its value.
            Write(writer, "SpawnGroup", chr.GetSpawnGroupName() ?? string.Empty);
            // "none" stands for a character that is not in any cover envelope.
            Write(writer, "CharCurrCoverEnv", coverEnv ? coverEnv.name : "none");
            Write(writer, "CharImpaired", chr.GetMovementComponent().IsCharImpaired());
            Write(writer, "CharTurnsBeforeSpawn", chr.GetTurnsToSpawn());
            Write(writer, "CharTurnsBeforeDeath", data.GetTurnsBeforeDies());
            // Each object this character is hiding is written as its full scene path, one repeated
            // element per object; destroyed ones are left out.
            foreach (GameObject hidden in chr.GetGOsHiddenByChar())
            {
                if (hidden)
                {
                    Write(writer, "CharHidingObj", CTools.GetObjectScenePath(hidden));
                }
            }

            Write(writer, "CharWeapon", data.GetWeapon());
            Write(writer, "CharWeaponGroup", data.m_WeaponGroup);
            Write(writer, "CharAmmoCount", weapon.GetAmmoCount());
            Write(writer, "CharWeaponSilenced", weapon.HasSilencerAttached());
            // Exactly five slots, 0 to 4, are written, each as a name element and a count element
            // with the slot number appended, e.g. CharInvItemNameSlot3.
            for (int i = 0; i < 5; i++)
            {
                int count;
                string itemName = chr.GetInventoryComponent().GetSlotItemIntName(i, out count);
                Write(writer, "CharInvItemNameSlot" + i, itemName);
                Write(writer, "CharInvItemCountSlot" + i, count);
            }

            Write(writer, "CharState", chr.GetCharState());
            Write(writer, "CharSpecState", chr.GetStateManagerComponent().GetCurrentSpecialState());
            Write(writer, "CharHasSpawned", chr.HasSpawned());

            Write(writer, "CharAIBehaviourType", ai.m_AIBehaviourType);
            Write(writer, "CharAIBehaviourSpecialType", ai.m_AIBehaviourSpecialType);
            // AI destinations, behaviours, targets and attackers are stored by object name, or
            // "null" when unset, so only the name survives the save.
            Write(writer, "CharASpecialBehaviourDestination", ai.m_SpecialBehaviourDestination ? ai.m_SpecialBehaviourDestination.name : "null");
            Write(writer, "CharScriptedBehavior", ai.m_ScriptedBehaviour ? ai.m_ScriptedBehaviour.name : "null");
            Write(writer, "CharIsAwareOfEnemy", ai.Get_IsAwareOfEnemy());
            Write(writer, "CharLastTarget", GetCharName(ai.Get_LastTarget()));
            Write(writer, "CharLastTurnFired", ai.Get_m_LastTurnFired());
            Write(writer, "CharUnderFireCounter", ai.Get_UnderFireCounter());
            Write(writer, "CharLastAttacker", GetCharName(ai.Get_LastAttacker()));
            Write(writer, "CharLastTurnUnderFire", ai.Get_LastTurnUnderFire());
            Write(writer, "CharLastKnifeAttacker", GetCharName(ai.Get_LastKnifeAttacker()));
            Write(writer, "CharAttackedByKnifeInTurn", ai.Get_AttackedByKnifeInTurn());
            Write(writer, "CharPatrolWaitTurnCount", ai.Get_PatrolWaitTurnCount());
            Write(writer, "CharLastHeardShooter", GetCharName(ai.Get_LastHeardShooter()));
            Write(writer, "CharExplosionHeard", ai.Get_ExplosionHeard());
            // The last heard explosion's position is split into three float elements, like every
            // other vector here.
            Write(writer, "CharLastExplosionPositionX", ai.Get_LastExplosionPosition().x);
            Write(writer, "CharLastExplosionPositionY", ai.Get_LastExplosionPosition().y);
            Write(writer, "CharLastExplosionPositionZ", ai.Get_LastExplosionPosition().z);
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }

    private static void WriteTriggers(XmlWriter writer)
    {
        writer.WriteStartElement("Triggers");
        // FindObjectsOfType returns only objects active in the scene, so each list below covers
        // active triggers only.
        foreach (CTriggerZone zone in Object.FindObjectsOfType(typeof(CTriggerZone)) as CTriggerZone[])
        {
            writer.WriteStartElement("TriggerZone");
            Write(writer, "TriggerZoneName", zone.name);
            Write(writer, "TriggerZoneIsActive", zone.IsActive());
            // Both the count and the list of characters inside are stored, one element per living
            // character in the list.
            Write(writer, "TriggerZoneCharsInside", zone.GetCharsInside());
            foreach (CCharacter chr in zone.GetCharsInsideList())
            {
                if (chr)
                {
                    Write(writer, "TriggerZoneInsideListChar", chr.name);
                }
            }
            writer.WriteEndElement();
        }

        foreach (CKillTrigger trigger in Object.FindObjectsOfType(typeof(CKillTrigger)) as CKillTrigger[])
        {
            writer.WriteStartElement("KillTrigger");
            // Kill triggers are saved by their path below _Gameplay rather than their plain name,
            // unlike trigger zones.
            Write(writer, "KillTrigName", GetGameplayPath(trigger.gameObject));
            // One KillTrigListChar element per character name still to be killed; an empty list
            // writes none.
            foreach (string charName in trigger.m_CharsLeftToKill)
            {
                Write(writer, "KillTrigListChar", charName);
            }
            Write(writer, "KillTrigSpawnGroup", trigger.m_SpawnGroupName ?? string.Empty);
            writer.WriteEndElement();
        }

        foreach (CDetectedTrigger trigger in Object.FindObjectsOfType(typeof(CDetectedTrigger)) as CDetectedTrigger[])
        {
            writer.WriteStartElement("DetectedTrigger");
            Write(writer, "DetectedTriggerName", trigger.name);
            Write(writer, "DetectedTriggerIsActive", trigger.m_IsActive);
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }

    private static void WriteMortars(XmlWriter writer)
    {
        writer.WriteStartElement("Mortars");
        // The global mortar flag is written once, ahead of the per-zone elements.
        Write(writer, "MortarFireActive", CMortarExplosion.s_MortarFireActive);
        foreach (CMortarExplosion zone in Object.FindObjectsOfType(typeof(CMortarExplosion)) as CMortarExplosion[])
        {
            writer.WriteStartElement("MortarExplosion");
            Write(writer, "MortarZoneName", zone.name);
            Write(writer, "MortarZoneIsActive", zone.m_IsEnabled);
            Write(writer, "MortarZoneKeepDisabled", zone.m_KeepDisabled);
            Write(writer, "MortarZoneTurnsTillExpl", zone.m_TurnsTillExpl);
            Write(writer, "MortarZoneTurnsSinceActive", zone.m_TurnsSinceActive);
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }

    private static void WriteObjectives(XmlWriter writer)
    {
        writer.WriteStartElement("Objectives");
        foreach (CMissionObjective objective in Object.FindObjectsOfType(typeof(CMissionObjective)) as CMissionObjective[])
        {
            writer.WriteStartElement("Objective");
            Write(writer, "ObjectiveName", GetGameplayPath(objective.gameObject));
            Write(writer, "ObjectiveState", objective.GetObjectiveState());
            Write(writer, "ObjectiveIsActive", objective.IsActive());
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }

    // stats are named "Stat_..." already; conditions get the "Cond_" prefix
    private static void WriteStatsAndConditions(XmlWriter writer)
    {
        writer.WriteStartElement("StatsAndConditions");
        for (int i = 0; i < CStats.GetStatsCount(); i++)
        {
            string statName = CStats.GetStatIntNameForIdx(i);
            string value = CStats.GetStatValStrForIdx(i);
            // A bool stat's value arrives as a string, so it is lower-cased to match the
            // "true"/"false" that Write produces for real bools; e.g. "True" becomes "true".
            if (CStats.GetStatEntry(statName).GetStatValType() == EGameStatValType.BOOL)
            {
                value = value.ToLower();
            }
            // Each stat becomes its own element named by its internal name, so that name has to be
            // a valid XML element name.
            Write(writer, statName, value);
        }

        foreach (KeyValuePair<string, bool> cond in CConditions.GetAll())
        {
            // Condition names may contain characters not allowed in XML names, so EncodeLocalName
            // escapes them first (e.g. a space becomes _x0020_), and the save prefix goes in front
            // of the encoded name.
            Write(writer, CConditions.c_SavePrefix + XmlConvert.EncodeLocalName(cond.Key), cond.Value);
        }
        writer.WriteEndElement();
    }
}
