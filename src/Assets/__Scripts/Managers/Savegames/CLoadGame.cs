/*
 * Restores a saved mission from an XML savegame and offers smaller readers that pull single facts
 * from the same file. Desktop builds outside the editor read a gzip-compressed .sav file; other
 * setups read a plain .xml file. Load makes one forward pass over the XML. Each leaf element's
 * text goes into a local temporary, or straight into stats, conditions, the tutorial or mortar
 * fire, and a whole group (character, trigger, objective, mortar, AI visibility entry) is applied
 * when its closing tag is read. After the pass Load sets the active character, turn, camera and
 * HUD, then raises s_LoadingIsDone, which IsLoadingDone reports and ResetStaticVars lowers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Ionic.Zlib;

/// <summary>
/// Every member is static; the loader is driven through static calls, and the MonoBehaviour base
/// supplies the FindObjectsOfType and Instantiate calls it uses.
/// </summary>
public class CLoadGame : MonoBehaviour
{
  static private Dictionary<string, int>	m_ZeroValueStatDict;
  static private Dictionary<string, int>	m_PositiveValueStatDict;
  static private Dictionary<string, int>	m_NegativeValueStatDict;
  static private Dictionary<string, int>	m_ValueStat_Restore_1_DTAndCmp;
  static private Dictionary<string, int>	m_ValueStat_Restore_12_HTAndAmAndDT;

  /// <summary>
  /// Set to true only as the very last state change of a Load that ran to its end; if parsing
  /// throws, the flag keeps its previous value.
  /// </summary>
  public static bool	s_LoadingIsDone	= false;


  /// <summary>
  /// Lowers the completion flag so IsLoadingDone reports false until the next Load completes.
  /// </summary>
  public static void ResetStaticVars()
  {
    s_LoadingIsDone	= false;
  }
  // public static var for loading method; if not empty string, load from the savegame with name corresponding to the public variable (without extension ".xml")
  public static void Load(string specialName = "")
  {
    // DEBUG; start measuring time
    float	timeStart	= Time.realtimeSinceStartup;


    // -- Open reader - either on PC (with Ionic.Zlib) or on consoles (as it was - XML) --
    string	saveGameName	= "savegame";
    // A null or empty specialName keeps the base name savegame; any other value becomes the file
    // name, and .sav or .xml is appended depending on the platform test below.
    if (!string.IsNullOrEmpty(specialName))
    {
      saveGameName	= specialName;
    }

    // debug
    Debug.Log(" *** LOADING **** " + Application.persistentDataPath + "/" + saveGameName + ".xml");

    // disable all trigger zones
    CTriggerZone[]	zonesInLvl	= FindObjectsOfType(typeof(CTriggerZone)) as CTriggerZone[];
    // Every trigger zone in the scene is switched off first; zones named in the save are then set
    // from their saved values through ForceSetZone when each TriggerZone end tag is read.
    foreach (CTriggerZone zoneInLvl in zonesInLvl)
    {
      zoneInLvl.SetActiveState(false);
    }

    // The file is opened before the try block, so an open failure (FileMode.Open throws when the
    // file does not exist) leaves this method before any state is read.
    XmlReader	reader	= null;
    // Same platform test as SavedGameExists, GetSavedGameLvlInfo and GetSavedGameGenMissionDef, so
    // all of them look at the same file: desktop builds outside the editor read the compressed
    // .sav, the editor and all other platforms read the plain .xml.
    if (CTools.PlayedOnComputer() && !Application.isEditor)
    {
      FileStream	stream_file		= new FileStream	(Application.persistentDataPath + "/" + saveGameName + ".sav", FileMode.Open);
      GZipStream	stream_compress	= new GZipStream	(stream_file, CompressionMode.Decompress);
      // CloseInput makes reader.Close in the finally block also close the decompression stream the
      // reader wraps.
      reader	= XmlReader.Create	(stream_compress, new XmlReaderSettings { CloseInput = true });
    }
    else
    {
      reader	= XmlReader.Create	(Application.persistentDataPath + "/" + saveGameName + ".xml");
    }





    // -- RETRIEVE VARIABLES FROM SAVEGAME --



    #region temporary variables
    // temporary variables - used to temporary store retrieved variables
    // retrieved directly into global game managers
    int			tempActiveCharIdx		= -1,
          tempCurrentTurn			= -1;
    // Filled one axis at a time from CameraPosX, CameraPosY and CameraPosZ; an axis missing from
    // the file stays 0.
    Vector3		tempCameraPosition		= Vector3.zero;
    Quaternion	tempCameraRotation		= Quaternion.identity;
    float		tempCameraAngle			= 0.0f,
                tempCameraFOW			= 0.0f;
    string		tempCameraMode			= string.Empty;

    // for clean characters
    string		tempCharName			= string.Empty;
    // -1 marks "not read" for the current character. After each Character end tag, the fields
    // reset there go back to these defaults, so the next character group starts clean.
    int			tempCharAP				= -1,
          tempCharHP				= -1,
          tempCharTurnsBeforeSpawn = -1,
          tempCharAmmoCount		= -1;
    int			tempCharTurnsBeforeDeath = -1;

    bool		tempCharSilencerOn		= false;
    string		tempCharWeaponGroup		= string.Empty;

    bool		tempCharImpaired		= false;
    Vector3		tempCharMovPosition		= Vector3.zero;
    Quaternion	tempCharRotation		= Quaternion.identity;

    string		tempCharCoverEnvName	= string.Empty;

    string		tempCharVisVariant		= string.Empty,
          tempCharVisHeadCover	= string.Empty,
          tempCharVisTextureVariant = string.Empty,
          tempCharacterSpawnGroupName = string.Empty;
    // Gets one name per CharHidingObj element; each name is passed to SetHiddingGosFromLoad when
    // the character is applied, and the list is cleared afterwards.
    List<string>	tempCharHidingListChar	= new List<string>();

    // Five inventory slots indexed by the digit in CharInvItemNameSlotN and CharInvItemCountSlotN;
    // a slot whose count stays 0 is skipped when the inventory is restored.
    string[]	tempCharInvItemNameArray		= new string[5];
    int[]		tempCharInvItemCountArray		= new int[5];

    string		tempCharState			= string.Empty;
    string		tempCharSpecialState	= string.Empty;

    // for triggers
    string		tempKillTrigName		= string.Empty;
    // KillTrigListChar elements accumulate here until the KillTrigger end tag; the list and the
    // spawn group are emptied right after ForceStoreListChars.
    List<string>	tempKillTrigListChar	= new List<string>();
    string		tempKillTrigSpawnGroup	= string.Empty;

    string		tempTriggZoneName		= string.Empty;
    bool		tempTriggZoneIsActive	= false;
    int			tempTriggZoneCharsInside = 0;
    // Filled by repeated TriggerZoneInsideListChar elements and emptied right after ForceSetZone,
    // so each TriggerZone group starts with no names.
    List<string>	tempTriggZoneInsideListChar = new List<string>();

    string		tempDetectedTrigName	= string.Empty;
    // Starts as true before any DetectedTriggerIsActive value has been read.
    bool		tempDetectedTrigIsActive = true;

    // for AI
    string		tempCharAIBehaviourType	= string.Empty;
    string		tempCharAIBehaviourSpecialType = string.Empty;
    string		tempCharAISpecialBehaviourDestination = string.Empty;
    string		tempCharAIScripted		= string.Empty;
    bool		tempCharAIIsAwareOfEnemy = false;
    // Target, attacker and shooter references are resolved to character objects by name through
    // GetAnyCharForName as soon as their element is read, not at the Character end tag.
    CCharacter	tempCharAILastTarget	= null;
    int			tempCharAI_m_LastTurnFired = 0;
    int			tempCharAIUnderFireCounter = 0;
    CCharacter	tempCharAILastAttacker	= null;
    int			tempCharAILastTurnUnderFire = 0;
    CCharacter	tempCharAILastKnifeAttacker = null;
    int			tempCharAIAttackedByKnifeInTurn = 0;
    CCharacter	tempCharAILastHeardShooter = null;
    bool		tempCharAIExplosionHeard = false;
    Vector3		tempCharAILastExplosionPosition = Vector3.zero;
    int			tempCharAIPatrolWaitTurnCount	= 0;
    bool		tempCharHasSpawned		= false;

    string		tempObjName				= string.Empty,
          tempObjState			= string.Empty,
          tempObjIsActive			= string.Empty;

    // for mortars
    string		tempMortZoneName		= string.Empty;
    // Mortar values used when no matching element has been read yet: not enabled, kept disabled,
    // 99 turns until explosion and 0 turns since activation.
    bool		tempMortIsEnabled		= false,
          tempMortKeepDisabled	= true;
    int			tempMortTurnsTillExpl	= 99,
          tempMortTurnsSinceActive = 0;

    string		tempCharWeapon			= string.Empty;
    #endregion

    #region general AI data
    // general AI data
    string		tempAIDataPlrChar		= string.Empty;
    int			tempAIDataPlrChar_LastTurnSeen = 0;
    float		tempAIDataPlrChar_LastKnownPos_x = 0.0f,
          tempAIDataPlrChar_LastKnownPos_y = 0.0f,
          tempAIDataPlrChar_LastKnownPos_z = 0.0f;
    List<string>	tempAIDataPlrChar_SeenByEnemies	= new List<string>();

    string		tempAIDataOpChar		= string.Empty;
    int			tempAIDataOpChar_LastTurnSeen = 0;
    float		tempAIDataOpChar_LastKnownPos_x = 0.0f,
          tempAIDataOpChar_LastKnownPos_y = 0.0f,
          tempAIDataOpChar_LastKnownPos_z = 0.0f;
    List<string>	tempAIDataOpChar_SeenByEnemies	= new List<string>();

    // Both global visibility lists are emptied before reading, so after loading they hold only the
    // entries rebuilt from the save.
    CCharacterManager.ClearPlayerGlobalVisList();
    CCharacterManager.ClearOpponentGlobalVisList();
    #endregion



    // clear conditions before starting storing new ones
    CConditions.Clear();



    // start reading
    try
    {
    // Single forward pass: leaf elements store their value, and group end tags apply what was
    // collected. A failed int.Parse or float.Parse throws out of the loop; the finally still
    // closes the reader, but the work after the loop is skipped, including setting
    // s_LoadingIsDone.
    while(reader.Read())
    {
      switch (reader.NodeType)
      {
        // After reader.Read() the reader sits on the node after the start tag. For
        // <CharHP>5</CharHP> that is the text node, so Value is "5", and the loop's next Read
        // lands on the leaf's end tag, which matches no EndElement case. For a group tag such as
        // <Character>, Value is the following whitespace or empty, and the group name matches no
        // case here.
        case XmlNodeType.Element: // The node is an element.
          // Read element name.
          string	elementName	= reader.Name;
          // read the child node with the value
          reader.Read();
          // find stats and conditions
          if (elementName.Contains("Stat_"))
          {
            // Any element whose name contains Stat_ or Cond_ is restored here. It then still
            // passes through the switch below, where no case name contains either marker.
            RestoreSavedStat(elementName, reader.Value);
          }
          else if (elementName.Contains("Cond_"))
          {
            RestoreSavedCondition(elementName, reader.Value);
          }

          switch(elementName)
          {
            #region global game vars
            case "ActiveCharIdx":
              // Kept until after the loop, where it selects the active character once all
              // characters have been applied.
              tempActiveCharIdx			= int.Parse(reader.Value);
              break;
            case "CurrentTurn":
              tempCurrentTurn				= int.Parse(reader.Value);
              break;

            case "TutorialStage":
              // Applied immediately instead of being stored in a temporary.
              CTutorial.SetCurrTutorialStage(int.Parse(reader.Value));
              break;

            case "CameraPosX":
              tempCameraPosition.x			= float.Parse(reader.Value);
              break;
            case "CameraPosY":
              tempCameraPosition.y			= float.Parse(reader.Value);
              break;
            case "CameraPosZ":
              tempCameraPosition.z			= float.Parse(reader.Value);
              break;


            // Applied to each character at its end tag through SetTurnsBeforeDies.
            case "CharTurnsBeforeDeath":
              tempCharTurnsBeforeDeath	= int.Parse(reader.Value);
              break;

            case "CameraAngle":
              tempCameraAngle				= float.Parse(reader.Value);
              break;
            case "CameraRotX":
              tempCameraRotation.x		= float.Parse(reader.Value);
              break;
            case "CameraRotY":
              tempCameraRotation.y		= float.Parse(reader.Value);
              break;
            case "CameraRotZ":
              tempCameraRotation.z		= float.Parse(reader.Value);
              break;
            case "CameraRotW":
              tempCameraRotation.w		= float.Parse(reader.Value);
              break;
            case "CameraFOW":
              tempCameraFOW				= float.Parse(reader.Value);
              break;
            case "CameraMode":
              tempCameraMode				= reader.Value;
              break;

            // Weapon name and group are applied at the Character end tag, before EquipStoredWeapon
            // is called.
            case "CharWeapon":
              tempCharWeapon	= reader.Value;
              break;
            case "CharWeaponGroup":
              tempCharWeaponGroup	= reader.Value;
              break;

            #endregion
            #region global data

            // mortars
            case "MortarFireActive":
              // Only the exact text "true" counts as true; "True", "1" or an empty value all give
              // false. Every boolean element in this switch uses the same exact comparison.
              CMortarExplosion.EnableMortarFire	(reader.Value == "true", false, -1, -1);
              break;

            case "MortarZoneName":
              tempMortZoneName	= reader.Value;
              break;
            case "MortarZoneIsActive":
              tempMortIsEnabled	= (reader.Value == "true");
              break;
            case "MortarZoneKeepDisabled":
              tempMortKeepDisabled	= (reader.Value == "true");
              break;
            case "MortarZoneTurnsTillExpl":
              tempMortTurnsTillExpl		= int.Parse(reader.Value);
              break;
            case "MortarZoneTurnsSinceActive":
              tempMortTurnsSinceActive	= int.Parse(reader.Value);
              break;
            #endregion


            #region general AI data
            // general AI data
            case "GeneralAIData_PlrChar":
              // The name is resolved to a character only at the GeneralAIData_PlrChar end tag.
              tempAIDataPlrChar	= reader.Value;
              break;
            case "GeneralAIData_PlrChar_LastTurnSeen":
              tempAIDataPlrChar_LastTurnSeen	= int.Parse(reader.Value);
              break;
            case "GeneralAIData_PlrChar_LastKnownPositionX":
              tempAIDataPlrChar_LastKnownPos_x	= float.Parse(reader.Value);
              break;
            case "GeneralAIData_PlrChar_LastKnownPositionY":
              tempAIDataPlrChar_LastKnownPos_y	= float.Parse(reader.Value);
              break;
            case "GeneralAIData_PlrChar_LastKnownPositionZ":
              tempAIDataPlrChar_LastKnownPos_z	= float.Parse(reader.Value);
              break;
            case "GeneralAIData_PlrChar_SeenByEnemies":
              // Each repeated SeenByEnemies element appends one enemy name.
              tempAIDataPlrChar_SeenByEnemies.Add(reader.Value);
              break;

            case "GeneralAIData_OpChar":
              tempAIDataOpChar	= reader.Value;
              break;
            case "GeneralAIData_OpChar_LastTurnSeen":
              tempAIDataOpChar_LastTurnSeen	= int.Parse(reader.Value);
              break;
            case "GeneralAIData_OpChar_LastKnownPositionX":
              tempAIDataOpChar_LastKnownPos_x	= float.Parse(reader.Value);
              break;
            case "GeneralAIData_OpChar_LastKnownPositionY":
              tempAIDataOpChar_LastKnownPos_y	= float.Parse(reader.Value);
              break;
            case "GeneralAIData_OpChar_LastKnownPositionZ":
              tempAIDataOpChar_LastKnownPos_z	= float.Parse(reader.Value);
              break;
            case "GeneralAIData_OpChar_SeenByEnemies":
              tempAIDataOpChar_SeenByEnemies.Add(reader.Value);
              break;
            #endregion

            #region character
            // At the Character end tag this name selects the scene object _Characters/<name>.
            case "CharName":
              tempCharName				= reader.Value;
              break;
            case "CharAP":
              tempCharAP					= int.Parse(reader.Value);
              break;
            case "CharHP":
              tempCharHP					= int.Parse(reader.Value);
              break;
            case "CharPosX":
              tempCharMovPosition.x		= float.Parse(reader.Value);
              break;
            case "CharPosY":
              tempCharMovPosition.y		= float.Parse(reader.Value);
              break;
            case "CharPosZ":
              tempCharMovPosition.z		= float.Parse(reader.Value);
              break;
            case "CharRotX":
              tempCharRotation.x			= float.Parse(reader.Value);
              break;
            case "CharRotY":
              tempCharRotation.y			= float.Parse(reader.Value);
              break;
            case "CharRotZ":
              tempCharRotation.z			= float.Parse(reader.Value);
              break;
            case "CharRotW":
              tempCharRotation.w			= float.Parse(reader.Value);
              break;

            case "CharVisVariant":
              tempCharVisVariant			= reader.Value;
              break;
            case "CharVisHeadCover":
              tempCharVisHeadCover		= reader.Value;
              break;
            case "CharVisTextureVariant":
              tempCharVisTextureVariant	= reader.Value;
              break;

            // Stored raw; at the Character end tag, values that are empty or look like indentation
            // whitespace are filtered out before being assigned.
            case "SpawnGroup":
              tempCharacterSpawnGroupName	= reader.Value;
              break;

            // The text "none" means the character had no cover envelope; any other text is looked
            // up by object name with GetCCoverEnv.
            case "CharCurrCoverEnv":
              tempCharCoverEnvName		= reader.Value;
              break;
            case "CharImpaired":
              tempCharImpaired			= (reader.Value == "true");
              break;
            case "CharTurnsBeforeSpawn":
              tempCharTurnsBeforeSpawn	= int.Parse(reader.Value);
              break;

            case "CharHidingObj":
              tempCharHidingListChar.Add(reader.Value);
              break;

            case "CharAmmoCount":
              tempCharAmmoCount			= int.Parse(reader.Value);
              break;
            case "CharWeaponSilenced":
              tempCharSilencerOn			= (reader.Value == "true");
              break;

            // The slot digit in the element name maps directly to array index 0 to 4.
            case "CharInvItemNameSlot0":
              tempCharInvItemNameArray[0]	= reader.Value;
              break;
            case "CharInvItemNameSlot1":
              tempCharInvItemNameArray[1]	= reader.Value;
              break;
            case "CharInvItemNameSlot2":
              tempCharInvItemNameArray[2]	= reader.Value;
              break;
            case "CharInvItemNameSlot3":
              tempCharInvItemNameArray[3]	= reader.Value;
              break;
            case "CharInvItemNameSlot4":
              tempCharInvItemNameArray[4]	= reader.Value;
              break;

            case "CharInvItemCountSlot0":
              tempCharInvItemCountArray[0]	= int.Parse(reader.Value);
              break;
            case "CharInvItemCountSlot1":
              tempCharInvItemCountArray[1]	= int.Parse(reader.Value);
              break;
            case "CharInvItemCountSlot2":
              tempCharInvItemCountArray[2]	= int.Parse(reader.Value);
              break;
            case "CharInvItemCountSlot3":
              tempCharInvItemCountArray[3]	= int.Parse(reader.Value);
              break;
            case "CharInvItemCountSlot4":
              tempCharInvItemCountArray[4]	= int.Parse(reader.Value);
              break;

            // At the end tag only DEAD, SLEEPING and INCAPACITATED lead to a forced state; any
            // other text leaves the character's state untouched.
            case "CharState":
              tempCharState				= reader.Value;
              break;
            // EXTRA_COVER and OVERWATCH are recognised; any other text, including an empty one,
            // sets the special state to NONE.
            case "CharSpecState":
              tempCharSpecialState		= reader.Value;
              break;

            case "KillTrigName":
              tempKillTrigName			= reader.Value;
              break;
            case "KillTrigListChar":
              tempKillTrigListChar.Add(reader.Value);
              break;
            case "KillTrigSpawnGroup":
              tempKillTrigSpawnGroup		= reader.Value;
              break;

            case "TriggerZoneName":
              tempTriggZoneName			= reader.Value;
              break;
            case "TriggerZoneIsActive":
              tempTriggZoneIsActive		= (reader.Value == "true");
              break;
            case "TriggerZoneCharsInside":
              tempTriggZoneCharsInside	= int.Parse(reader.Value);
              break;
            case "TriggerZoneInsideListChar":
              tempTriggZoneInsideListChar.Add(reader.Value);
              break;

            case "DetectedTriggerName":
              tempDetectedTrigName		= reader.Value;
              break;
            case "DetectedTriggerIsActive":
              tempDetectedTrigIsActive	= (reader.Value == "true");
              break;

            case "CharAIBehaviourType":
              tempCharAIBehaviourType			= reader.Value;
              break;
            case "CharAIBehaviourSpecialType":
              tempCharAIBehaviourSpecialType	= reader.Value;
              break;
            case "CharASpecialBehaviourDestination":
              tempCharAISpecialBehaviourDestination = reader.Value;
              break;
            case "CharScriptedBehavior":
              tempCharAIScripted				= reader.Value;
              break;
            case "CharIsAwareOfEnemy":
              tempCharAIIsAwareOfEnemy		= (reader.Value == "true");
              break;
            case "CharLastTarget":
              // Resolved right away from the character name stored in the save.
              tempCharAILastTarget			= CCharacterManager.GetAnyCharForName(reader.Value);
              break;
            case "CharLastTurnFired":
              tempCharAI_m_LastTurnFired		= int.Parse(reader.Value);
              break;
            case "CharUnderFireCounter":
              tempCharAIUnderFireCounter		= int.Parse(reader.Value);
              break;
            case "CharLastAttacker":
              tempCharAILastAttacker			= CCharacterManager.GetAnyCharForName(reader.Value);
              break;
            case "CharLastTurnUnderFire":
              tempCharAILastTurnUnderFire		= int.Parse(reader.Value);
              break;
            case "CharLastKnifeAttacker":
              tempCharAILastKnifeAttacker		= CCharacterManager.GetAnyCharForName(reader.Value);
              break;
            case "CharAttackedByKnifeInTurn":
              tempCharAIAttackedByKnifeInTurn	= int.Parse(reader.Value);
              break;
            case "CharPatrolWaitTurnCount":
              tempCharAIPatrolWaitTurnCount	= int.Parse(reader.Value);
              break;
            case "CharHasSpawned":
              tempCharHasSpawned				= (reader.Value == "true");
              break;
            case "CharLastHeardShooter":
              tempCharAILastHeardShooter		= CCharacterManager.GetAnyCharForName(reader.Value);
              break;
            case "CharExplosionHeard":
              tempCharAIExplosionHeard		= (reader.Value == "true");
              break;
            case "CharLastExplosionPositionX":
              tempCharAILastExplosionPosition.x= float.Parse(reader.Value);
              break;
            case "CharLastExplosionPositionY":
              tempCharAILastExplosionPosition.y= float.Parse(reader.Value);
              break;
            case "CharLastExplosionPositionZ":
              tempCharAILastExplosionPosition.z= float.Parse(reader.Value);
              break;
            #endregion

            #region objectives
            // objectives
            case "ObjectiveName":
              // Objective fields stay strings; ObjectiveIsActive is passed on to
              // RestoreObjFromString without being converted to a bool.
              tempObjName					= reader.Value;
              break;
            case "ObjectiveState":
              tempObjState				= reader.Value;
              break;
            case "ObjectiveIsActive":
              tempObjIsActive				= reader.Value;
              break;
            #endregion
          }
          break;

        case XmlNodeType.EndElement: //Display the end of the element.
          // Group end tags apply the values collected since the previous group of that kind. End
          // tags of leaf elements match no case and do nothing.
          switch(reader.Name)
          {
            case "GeneralAIData_PlrChar":
              // done reading save for player AI general data
              CCharacterManager.AddToGlobalVisList(true, CCharacterManager.GetAnyCharForName(tempAIDataPlrChar), tempAIDataPlrChar_LastTurnSeen, new Vector3(tempAIDataPlrChar_LastKnownPos_x, tempAIDataPlrChar_LastKnownPos_y, tempAIDataPlrChar_LastKnownPos_z), tempAIDataPlrChar_SeenByEnemies);
              break;
            case "GeneralAIData_OpChar":
              // done reading save for opponent AI general data
              CCharacterManager.AddToGlobalVisList(false, CCharacterManager.GetAnyCharForName(tempAIDataOpChar), tempAIDataOpChar_LastTurnSeen, new Vector3(tempAIDataOpChar_LastKnownPos_x, tempAIDataOpChar_LastKnownPos_y, tempAIDataOpChar_LastKnownPos_z), tempAIDataOpChar_SeenByEnemies);
              break;

            // Zone name, active flag, character count and the names of characters inside are
            // applied together, then the name list is emptied for the next zone.
            case "TriggerZone":
              // done reading save for triggers, load found values
              CTriggerZone.ForceSetZone(tempTriggZoneName, tempTriggZoneIsActive, tempTriggZoneCharsInside, tempTriggZoneInsideListChar);
              tempTriggZoneInsideListChar.Clear();
              break;
            case "DetectedTrigger":
              // done reading save for triggers, load found values
              CDetectedTrigger.ForceSetTrigg(tempDetectedTrigName, tempDetectedTrigIsActive);
              break;
            // The kill trigger's character list and spawn group are emptied after use; the trigger
            // name is simply overwritten by the next KillTrigName.
            case "KillTrigger":
              // done reading save for triggers, load found values
              CKillTrigger.ForceStoreListChars(tempKillTrigName, tempKillTrigListChar, tempKillTrigSpawnGroup);
              tempKillTrigListChar.Clear();
              tempKillTrigSpawnGroup		= string.Empty;
              break;

            case "Objective":
              // done reading save for objective, load found values
              CMissionObjective.RestoreObjFromString(tempObjName, tempObjState, tempObjIsActive);
              break;

            case "MortarExplosion":
              // done reading save for mortars
              CMortarExplosion.SetFromSave(tempMortZoneName, tempMortIsEnabled, tempMortKeepDisabled, tempMortTurnsTillExpl, tempMortTurnsSinceActive);
              break;
            // Applies one saved character in a fixed order. Visuals come first because
            // RefreshCharacterVisual returns the GameObject that all later steps use. Then come
            // transform, AP and HP, hiding and cover, spawn and death timers, states, inventory,
            // weapon and AI.
            case "Character":
              // done reading save for character, continue with it
              GameObject	primaryCharacterGo	= GameObject.Find("_Characters/" + tempCharName);

              // create new character if not found - e.g. was deleted after savegame creation
              if (!primaryCharacterGo)
              {
                // A name with no object under _Characters gets a fresh instance of the
                // TerroristAfricanSet prefab at the origin; its position and rotation are
                // overwritten from the save below.
                primaryCharacterGo	= Instantiate(
                                                              Resources.Load("Prefabs/Characters/TerroristAfricanSet"),
                                                              Vector3.zero, 
                                                              Quaternion.identity) as GameObject;
              }


              // restore visuals
              CCharVisAdjust		primaryCharVisAdjust	= primaryCharacterGo.GetComponent<CCharVisAdjust>();
              primaryCharVisAdjust.SetCharVariant(tempCharVisVariant);
              primaryCharVisAdjust.SetHeadCover(tempCharVisHeadCover);
              primaryCharVisAdjust.SetTextureVariant(tempCharVisTextureVariant);
              // The returned object replaces the reference, and every component below, including a
              // re-fetched CCharVisAdjust, is taken from it.
              primaryCharacterGo	= primaryCharVisAdjust.RefreshCharacterVisual();

              NavMeshAgent		t_NavMeshAgent	= primaryCharacterGo.GetComponent<NavMeshAgent>();
              // The NavMeshAgent is switched off before the transform is assigned, because an
              // enabled agent keeps the object bound to its navmesh position; nothing in this
              // method turns it back on.
              t_NavMeshAgent.enabled		= false;

              // get required scripts
              CCharData	primaryCharData			= primaryCharacterGo.GetComponent<CCharData>()					as CCharData;
              CCharAI		primaryCharAI			= primaryCharacterGo.GetComponent<CCharAI>()					as CCharAI;
              primaryCharVisAdjust				= primaryCharacterGo.GetComponent<CCharVisAdjust>()				as CCharVisAdjust;



              // set movement data
              primaryCharacterGo.transform.position	= tempCharMovPosition;
              primaryCharacterGo.transform.rotation	= tempCharRotation;
              // Rejects empty values and whitespace picked up when the element had no text, for
              // example a line break followed by indentation spaces. A group name containing two
              // consecutive spaces is rejected too; in every rejected case the character keeps its
              // existing m_SpawnGroupName.
              if (!string.IsNullOrEmpty(tempCharacterSpawnGroupName) && tempCharacterSpawnGroupName != "\r\n      " && !tempCharacterSpawnGroupName.Contains("  "))
              {
                primaryCharacterGo.GetComponent<CCharacter>().m_SpawnGroupName	= tempCharacterSpawnGroupName;
              }
              primaryCharacterGo.GetComponent<CCharMovement>().SetIsCharImpaired(tempCharImpaired);

              // set ap and hp
              primaryCharData.SetAP(tempCharAP);
              primaryCharData.SetHP(tempCharHP);

              // put this char into correct cover vol
              CCoverEnvelope	charCoverVol		= null;
              // Each saved hidden-object name is handed to the character in file order; an empty
              // list makes no calls.
              for (int hidObj = 0; hidObj < tempCharHidingListChar.Count; hidObj++)
              {
                primaryCharacterGo.GetComponent<CCharacter>().SetHiddingGosFromLoad(tempCharHidingListChar[hidObj]);
              }
              // If the name is not "none" but matches no envelope in the scene, charCoverVol stays
              // null and no envelope is occupied.
              if (tempCharCoverEnvName != "none")
              {
                charCoverVol	= GetCCoverEnv(tempCharCoverEnvName);

                if (charCoverVol)
                {
                  charCoverVol.OccupyByCharacter(primaryCharacterGo.GetComponent<CCharacter>(), 0);
                }
              }

              primaryCharacterGo.GetComponent<CCharacter>().SetHasSpawned(tempCharHasSpawned);

              // Only positive counts are applied; the -1 default (element absent) or 0 leaves the
              // spawn countdown as the scene set it.
              if (tempCharTurnsBeforeSpawn > 0)
              {
                primaryCharacterGo.GetComponent<CCharacter>().SetTurnsToSpawn(tempCharTurnsBeforeSpawn);
              }

              // Receives null when the saved name was "none" or matched no envelope.
              primaryCharacterGo.GetComponent<CCharMovement>().SetCurrCoverEnv(charCoverVol);

              primaryCharData.SetTurnsBeforeDies(tempCharTurnsBeforeDeath);

              // restore character state
              if (tempCharState == "DEAD")
              {
                // State names are compared exactly and case-sensitively against the saved text.
                primaryCharacterGo.GetComponent<CCharacter>().ForceStateAfterInit(ECharStates.DEAD);
              }
              else if (tempCharState == "SLEEPING" && !tempCharHasSpawned)
              {
                // SLEEPING is forced only on characters that have not spawned yet; a character
                // saved as spawned and SLEEPING gets no forced state.
                primaryCharacterGo.GetComponent<CCharacter>().ForceStateAfterInit(ECharStates.SLEEPING);
              }
              else if (tempCharState == "INCAPACITATED")
              {
                primaryCharacterGo.GetComponent<CCharacter>().ForceStateAfterInit(ECharStates.INCAPACITATED);
              }
              // restore special state
              if (tempCharSpecialState == "EXTRA_COVER")
              {
                // The special state is always set, so a loaded character never keeps a special
                // state from before the load.
                primaryCharacterGo.GetComponent<CCharStateManager>().SetCurrentSpecialState(ESpecialStates.EXTRA_COVER);
              }
              else if (tempCharSpecialState == "OVERWATCH")
              {
                primaryCharacterGo.GetComponent<CCharStateManager>().SetCurrentSpecialState(ESpecialStates.OVERWATCH);
              }
              else
              {
                primaryCharacterGo.GetComponent<CCharStateManager>().SetCurrentSpecialState(ESpecialStates.NONE);
              }

              // restore inventory
              CCharInventory	charInventory	= primaryCharacterGo.GetComponent<CCharInventory>()		as CCharInventory;
              // Example: counts {2,0,0,1,0} store items only in slots 0 and 3 through
              // ForceStoreItem; slots with count 0 or less are not touched.
              for (int i = 0; i < 5; i++)
              {
                if (tempCharInvItemCountArray[i] > 0)
                {
                  charInventory.ForceStoreItem(i, tempCharInvItemNameArray[i], tempCharInvItemCountArray[i]);
                }
              }

              // assign weapon data
              primaryCharacterGo.GetComponent<CCharData>().SetWeapon(tempCharWeapon);
              primaryCharacterGo.GetComponent<CCharData>().SetWeaponGroup(tempCharWeaponGroup);
              // The weapon is equipped after its name and group are stored, and the ammo count and
              // silencer are applied after equipping.
              primaryCharacterGo.GetComponent<CCharWeaponManager>().EquipStoredWeapon();
              primaryCharacterGo.GetComponent<CCharWeaponManager>().SetAmmoCount(tempCharAmmoCount);
              primaryCharacterGo.GetComponent<CCharWeaponManager>().AttachSilencer(tempCharSilencerOn);

              // restore AI settings
              if (tempCharState != "DEAD")
              {
                // AI data is restored only for characters not saved as DEAD; a dead character
                // keeps whatever AI values the scene gave it.
                primaryCharAI.Set_AIBehaviorType(tempCharAIBehaviourType);
                primaryCharAI.Set_AIBehaviourSpecialType(tempCharAIBehaviourSpecialType);
                primaryCharAI.Set_SpecialBehaviourDestination(tempCharAISpecialBehaviourDestination);
                primaryCharAI.Set_SpecialScript(tempCharAIScripted);
                primaryCharAI.Set_IsAwareOfEnemy(tempCharAIIsAwareOfEnemy);
                primaryCharAI.Set_LastTarget(tempCharAILastTarget);
                primaryCharAI.Set_m_LastTurnFired(tempCharAI_m_LastTurnFired);
                primaryCharAI.Set_UnderFireCounter(tempCharAIUnderFireCounter);
                primaryCharAI.Set_LastAttacker(tempCharAILastAttacker);
                primaryCharAI.Set_LastTurnUnderFire(tempCharAILastTurnUnderFire);
                primaryCharAI.Set_LastKnifeAttacker(tempCharAILastKnifeAttacker);
                primaryCharAI.Set_AttackedByKnifeInTurn(tempCharAIAttackedByKnifeInTurn);

                // mostly player
                primaryCharAI.Set_LastHeardShooter(tempCharAILastHeardShooter);
                primaryCharAI.Set_ExplosionHeard(tempCharAIExplosionHeard);
                primaryCharAI.Set_LastExplosionPosition(tempCharAILastExplosionPosition);

                primaryCharAI.Set_PatrolWaitTurnCount(tempCharAIPatrolWaitTurnCount);
              }

              // clear temp vars
              // clean characters variables
              tempCharName				= string.Empty;
              // The per-character temporaries go back to their declared defaults so the next
              // Character group does not inherit them.
              tempCharAP					= -1;
              tempCharHP					= -1;
              tempCharImpaired			= false;
              tempCharMovPosition			= Vector3.zero;
              tempCharRotation			= Quaternion.identity;
              tempCharCoverEnvName		= string.Empty;
              tempCharSilencerOn			= false;
              tempCharAIBehaviourType		= string.Empty;
              tempCharAIBehaviourSpecialType = string.Empty;
              tempCharAIScripted			= string.Empty;
              tempCharAISpecialBehaviourDestination = string.Empty;

              tempCharTurnsBeforeSpawn	= -1;

              tempCharAIIsAwareOfEnemy	= false;
              tempCharAILastTarget		= null;
              tempCharAI_m_LastTurnFired	= 0;
              tempCharAIUnderFireCounter	= 0;
              tempCharAILastAttacker		= null;
              tempCharAILastTurnUnderFire = 0;
              tempCharAILastKnifeAttacker = null;
              tempCharAIAttackedByKnifeInTurn = 0;
              tempCharAILastHeardShooter  = null;
              tempCharAIExplosionHeard    = false;
              tempCharAIPatrolWaitTurnCount = 0;
              tempCharAILastExplosionPosition = Vector3.zero;
              tempCharVisVariant			= string.Empty;
              tempCharVisHeadCover		= string.Empty;
              tempCharHidingListChar.Clear();
              tempCharVisTextureVariant	= string.Empty;
              tempCharacterSpawnGroupName	= string.Empty;
              tempCharHasSpawned			= false;
              for (int i = 0; i < 5; i++)
              {
                tempCharInvItemNameArray[i]		= string.Empty;
                tempCharInvItemCountArray[i]	= 0;
              }
              break;
          }
          break;

        default:
          break;
      }

    }
    }
    finally
    {
      // Runs even when parsing throws, closing the reader and, through CloseInput, the
      // decompression stream under it.
      reader.Close();
    }

    // set active char idx and do char related stuff
    CCharacterManager.SetActiveChar(tempActiveCharIdx, true);

    // rehide all hidden gos by active char
    CCharacterManager.GetCharForIdx(tempActiveCharIdx).ReHideHiddenByMe();

    // set current turn
    CTurnManager.SetCurrentTurn(tempCurrentTurn);



    // camera related data
    CCameraManager.GetStrategyCamera().SetPivotPositionDirectly(tempCameraPosition, false);
    // The pivot rotation is set from the single CameraAngle value.
    CCameraManager.GetStrategyCamera().SetPivotRotationDirectly(tempCameraAngle);
    // The saved CameraFOW goes straight into the camera's fieldOfView; without that element the
    // 0.0 default is used.
    CCameraManager.GetStrategyCamera().GetCameraComponent().fieldOfView	= tempCameraFOW;
    // Any mode text other than the exact INDOOR, including a missing value, selects OUTDOOR.
    if (tempCameraMode == "INDOOR")
    {
      CCameraManager.GetStrategyCamera().SwitchCameraMode(ECameraStrategyMode.INDOOR);
    }
    else
    {
      CCameraManager.GetStrategyCamera().SwitchCameraMode(ECameraStrategyMode.OUTDOOR);
    }


    // inform to refresh char labels
    CCharFloatName.RefreshLabels();

    // inform gui to refresh operator buttons and enable them
    CGUIHUD.RefreshOperatorButtons();
    // HUD buttons are re-enabled only here, after characters, turn and camera have been restored.
    CGUIHUD.EnableHUDButtons(true);



    // set static flag; everything has been done and is loaded
    s_LoadingIsDone	= true;


    // track game flow event
    GA.API.Design.NewEvent("GameFlow:GameLoaded");


    // DEBUG; end measuring time
    Debug.Log(" *** LOADING DONE in " + (Time.realtimeSinceStartup - timeStart).ToString("F3") + "s **** ");
  }




  #region methods
  // find correct CCoverEnvelope based on its name
  private static CCoverEnvelope	GetCCoverEnv(string envName)
  {
    // Each call scans every CCoverEnvelope in the scene and returns the first whose GameObject
    // name equals envName exactly, or null when none does.
    CCoverEnvelope[]	envelopes	= FindObjectsOfType(typeof(CCoverEnvelope)) as CCoverEnvelope[];

    for (int i = 0; i < envelopes.Length; i++)
    {
      if (envelopes[i].name == envName)
      {
        return envelopes[i];
      }
    }

    return null;
  }
  #endregion



  /// <summary>
  /// Checks only the default savegame file, never a named save. The Windows web player always gets
  /// false; elsewhere the same platform test as Load chooses between .sav and .xml.
  /// </summary>
  public static bool SavedGameExists()
  {
    // return false on windows web player
    if (Application.platform == RuntimePlatform.WindowsWebPlayer)
    {
      return false;
    }

    if (CTools.PlayedOnComputer() && !Application.isEditor)
    {
      return File.Exists(Application.persistentDataPath + "/savegame.sav");
    }
    else
    {
      return File.Exists(Application.persistentDataPath + "/savegame.xml");
    }
  }


  /// <summary>
  /// Reads the whole save for CurrentCamp and CurrentLvl. Both outputs start at -1 and keep it when
  /// the element is absent. When an element appears more than once the last one wins, e.g.
  /// CurrentLvl 2 then 4 gives lvlIdx 4. An empty saveGameName selects the default file.
  /// </summary>
  public static void GetSavedGameLvlInfo(out int campIdx, out int lvlIdx, string saveGameName = "")
  {
    if (saveGameName == string.Empty)
    {
      saveGameName	= "savegame";
    }

    campIdx	= -1;
    lvlIdx	= -1;

    XmlReader	reader	= null;
    if (CTools.PlayedOnComputer() && !Application.isEditor)
    {
      FileStream	stream_file		= new FileStream	(Application.persistentDataPath + "/" + saveGameName + ".sav", FileMode.Open);
      GZipStream	stream_compress	= new GZipStream	(stream_file, CompressionMode.Decompress);
      reader	= XmlReader.Create	(stream_compress, new XmlReaderSettings { CloseInput = true });
    }
    else
    {
      reader	= XmlReader.Create	(Application.persistentDataPath + "/" + saveGameName + ".xml");
    }

    try
    {
    // Reading continues to the end of the file instead of stopping at the first match, which is
    // why a later value overrides an earlier one.
    while(reader.Read())
    {
      if (reader.NodeType == XmlNodeType.Element)
      {
        // Read element name.
        string	elementName	= reader.Name;
        // read the child node with the value
        reader.Read();
        switch(elementName)
        {
          case "CurrentCamp":
            campIdx			= int.Parse(reader.Value);
            break;
          case "CurrentLvl":
            lvlIdx			= int.Parse(reader.Value);
            break;
        }
      }
    }
    }
    finally
    {
      reader.Close();
    }
  }


  /// <summary>
  /// Returns true only if a GeneratedMissionType element holds one of the four names handled below.
  /// missionDefType is then the last such value; with none, it returns false and leaves
  /// missionDefType as RANDOM.
  /// </summary>
  public static bool GetSavedGameGenMissionDef(out EGeneratedMissionType missionDefType, string saveGameName = "")
  {
    missionDefType	= EGeneratedMissionType.RANDOM;
    bool	success		= false;

    if (saveGameName == string.Empty)
    {
      saveGameName	= "savegame";
    }

    XmlReader	reader	= null;
    if (CTools.PlayedOnComputer() && !Application.isEditor)
    {
      FileStream	stream_file		= new FileStream	(Application.persistentDataPath + "/" + saveGameName + ".sav", FileMode.Open);
      GZipStream	stream_compress	= new GZipStream	(stream_file, CompressionMode.Decompress);
      reader	= XmlReader.Create	(stream_compress, new XmlReaderSettings { CloseInput = true });
    }
    else
    {
      reader	= XmlReader.Create	(Application.persistentDataPath + "/" + saveGameName + ".xml");
    }

    try
    {
    while(reader.Read())
    {
      if (reader.NodeType == XmlNodeType.Element)
      {
        // Read element name.
        string	elementName	= reader.Name;
        // read the child node with the value
        reader.Read();
        switch(elementName)
        {
          case "GeneratedMissionType":
            // Exact text match. A saved RANDOM or unknown value sets nothing, so a file holding
            // only RANDOM returns false with missionDefType RANDOM.
            switch (reader.Value)
            {
              case "SEARCH_AND_DESTROY":
                success			= true;
                missionDefType	= EGeneratedMissionType.SEARCH_AND_DESTROY;
                break;
              case "HOLD_POSITION":
                success			= true;
                missionDefType	= EGeneratedMissionType.HOLD_POSITION;
                break;
              case "ESCAPE_AND_EVASION":
                success			= true;
                missionDefType	= EGeneratedMissionType.ESCAPE_AND_EVASION;
                break;
              case "MOVE_THROUGH":
                success			= true;
                missionDefType	= EGeneratedMissionType.MOVE_THROUGH;
                break;
            }
            break;
        }
      }
    }
    }
    finally
    {
      reader.Close();
    }

    return success;
  }



  // store read stats and conditions
  private static void	RestoreSavedStat(string elementName, string elementValue)
  {
    // The full element name, Stat_ marker included, and the raw text are forwarded unchanged.
    CStats.RestoreStatFromString(elementName, elementValue);
  }
  private static void	RestoreSavedCondition(string elementName, string elementValue)
  {
    // Conditions arrive only after CConditions.Clear in Load, so the restored set is exactly what
    // the file lists.
    CConditions.RestoreCondFromString(elementName, elementValue);
  }



  /// <summary>
  /// Reports whether the last Load reached its end since the flag was last reset by
  /// ResetStaticVars.
  /// </summary>
  public static bool IsLoadingDone()
  {
    return s_LoadingIsDone;
  }
}
