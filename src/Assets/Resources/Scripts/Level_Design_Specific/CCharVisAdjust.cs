using UnityEngine;
using System;

public class CCharVisAdjust : MonoBehaviour {
	public enum ECharTextureVariant {KEEP_CURRENT, OPERATOR, BASIC_MILITA_ONE, BASIC_MILITA_TWO, TERR_WORKER_ONE, TERR_WORKER_TWO}
	
	public enum ECharHeadCover {KEEP_CURRENT, NONE, RED_CAP, OPERATOR_HELMET, HELMET}

    public enum ECharacterVariant {KEEP_CURRENT, AFRICAN_MILITIA, ARAB_MERCENARY, OPERATOR, BOSS, TERR_WORKER }  // Used to be referred to as character treatment, I think this reads better

	private ECharTextureVariant m_TextureVariant;
	
	private ECharHeadCover      m_HeadCover;

    public ECharacterVariant m_CharVariant = ECharacterVariant.AFRICAN_MILITIA;

    private GameObject m_Helmet;

    private GameObject m_Body;
	
	// Use this for initialization
	void Start () {
		RefreshCharacterVisual(); // Refresh the skin and clothing randomly
	}


    // Change visual variations (make extras look different) and remove stuff we don't need
    public GameObject RefreshCharacterVisual()
    {
		if (tag == "CharacterOperator")
            return gameObject;  // Player character character, don't process this

        /*
         * Char variant handling
         */

        Material cachedMaterial = transform.Find("Body").renderer.material;

        if (this.m_CharVariant == ECharacterVariant.AFRICAN_MILITIA)
        {
            // Note due to the way the the Unity material instance activation works, we can't compare the material instance 
            // name but have to check all variations it might have, grr
            if (cachedMaterial.name != "Ralvebex_NigerSoldier (Instance)" &&
                cachedMaterial.name != "Ralvebex_NigerSoldier" && 
                cachedMaterial.name != "Ralvebex_NigerSoldier(Clone)" &&
                cachedMaterial.name != "Ralvebex_NigerSoldier v2" && 
                cachedMaterial.name != "Ralvebex_NigerSoldier v2(Clone)" &&
                cachedMaterial.name != "Ralvebex_NigerSoldier v2 (Instance)")
            {
                return ChangeCharModel("Prefabs/Characters/TerroristAfricanSet");
            }
        }
        else
        if (this.m_CharVariant == ECharacterVariant.ARAB_MERCENARY)
        {
            if (cachedMaterial.name != "Ralvebex_PKK" && 
                cachedMaterial.name != "Ralvebex_PKK(Clone)" &&
                cachedMaterial.name != "Ralvebex_PKK (Instance)")
            {
                return ChangeCharModel("Prefabs/Characters/TerroristArabSet"); // The prefab contains the fast arab char as falloff option so no need to do anything more
            }
        }
		else
		if (this.m_CharVariant == ECharacterVariant.TERR_WORKER)
		{
			// No variants until variation mesh is added
		}

		

        // Change the head of the PKK to one with arabian hair on it
        if (UnityEngine.Random.value > 0.5f) // Do this for only half of PKKs
        {
            if (cachedMaterial.name == "Ralvebex_PKK" ||
                cachedMaterial.name == "Ralvebex_PKK(Clone)" ||
                cachedMaterial.name == "Ralvebex_PKK (Instance)")
            {
                if (gameObject.transform.Find("HeadsArab")) // Don't do this if the field isn't available as this might happen if the prefab was altered
                {
                    Destroy(gameObject.transform.Find("Heads").gameObject);
                    gameObject.transform.Find("HeadsArab").gameObject.name = "Heads";
                    gameObject.transform.Find("Heads").gameObject.renderer.enabled = true;
                }
            }
        }
		
		/*
		 * Head wear handling - Type and Texture
		 */

        Transform t_HelmetTransform = gameObject.transform.Find("Helmet");
        if (t_HelmetTransform)
            m_Helmet = t_HelmetTransform.gameObject;

        m_Body = gameObject.transform.Find("Body").gameObject;

		// During a load, head cover and texture keep whatever they already hold, for example
		// values given through SetHeadCover or SetTextureVariant. Otherwise both are reset and
		// then rolled for militia and workers only, so other variants stay KEEP_CURRENT.
		if (!CLevelInit.ProcessingLoad()) // If processing a load we shouldn't attempt to randomise anything
		{
			m_HeadCover = ECharHeadCover.KEEP_CURRENT;
			m_TextureVariant = ECharTextureVariant.KEEP_CURRENT;
			
			// Quantify the hat / texture variants to look for in the random generation area
			
			if (m_CharVariant == ECharacterVariant.AFRICAN_MILITIA)
			{
				// Allows us to have some red caps
				if (UnityEngine.Random.value <= 0.5f)
					m_HeadCover = ECharHeadCover.NONE;
				else
					m_HeadCover = ECharHeadCover.RED_CAP;
				
				if (UnityEngine.Random.value <= 0.5f)
					m_TextureVariant = ECharTextureVariant.BASIC_MILITA_ONE; // First texture variation for basic mili
				else
					m_TextureVariant = ECharTextureVariant.BASIC_MILITA_TWO; // Second texture variation for basic mili
			}
			
			if (m_CharVariant == ECharacterVariant.TERR_WORKER)
			{
				if (UnityEngine.Random.value <= 0.5f)
					m_HeadCover = ECharHeadCover.NONE;
				else // At the moment this is the only style that exists
					m_HeadCover = ECharHeadCover.HELMET; 
				
				if (UnityEngine.Random.value <= 0.5f)
					m_TextureVariant = ECharTextureVariant.TERR_WORKER_ONE; 
				else
					m_TextureVariant = ECharTextureVariant.TERR_WORKER_TWO; 
			}
		
		}
		
		// This roll happens on every call, including during a load. It only acts when both head
		// meshes exist.
		if (m_CharVariant == ECharacterVariant.TERR_WORKER) // Terro worker specific helmet swap handling within the skin meshes, this comes first
		{
			Transform t_KerchiefInTransform = gameObject.transform.Find("Heads");
			Transform t_KerchiefOutTransform = gameObject.transform.Find("Heads_v2");

			if (t_KerchiefOutTransform && t_KerchiefInTransform)
			{
				// Do this for only half of terr workers (as it used to be for PKKs
				if (UnityEngine.Random.value <= 0.5f)
				{
					t_KerchiefOutTransform.gameObject.SetActive(false);
				}
				else
				{
					t_KerchiefOutTransform.gameObject.SetActive(true);
				}
				
				// Exactly one of the two head meshes ends up active.
				t_KerchiefInTransform.gameObject.SetActive(!t_KerchiefOutTransform.gameObject.activeInHierarchy);
			}
			
		}
		





		// Only NONE removes the helmet. The character's own reference is cleared too, so it no
		// longer points at the destroyed object.
		if (m_HeadCover == ECharHeadCover.NONE && m_Helmet) // Using existing helmet handling and not set
        {
            Destroy(m_Helmet);

            gameObject.GetComponent<CCharacter>().NullHelmet();
        }

        if (m_Helmet)
        {
            // Reattaches the helmet to the character root with a zero local pose.
            m_Helmet.transform.parent = gameObject.transform;
            m_Helmet.transform.localPosition = Vector3.zero;
            m_Helmet.transform.localRotation = Quaternion.identity;
        }

        /*
         * Texture handling
         */

        // Pick the specific texture to use from the global textures available
        switch(m_TextureVariant)
        {
            // Basic Militia Texture One 
            case ECharTextureVariant.BASIC_MILITA_ONE:
				// Each load is instantiated, so every character gets its own material copy and the
				// shared asset is left untouched. Such copies are named with "(Clone)", which is
				// why the name checks above accept that suffix.
				m_Body.renderer.material = Instantiate(Resources.Load("Prefabs/Characters/Materials/Ralvebex_NigerSoldier")) as Material;

            break;

            // Basic Militia Texture Two 
            case ECharTextureVariant.BASIC_MILITA_TWO:
				m_Body.renderer.material = Instantiate(Resources.Load("Prefabs/Characters/Materials/Ralvebex_NigerSoldier v2")) as Material;

            break;
			
			// Terr worker One
			case ECharTextureVariant.TERR_WORKER_ONE:
				m_Body.renderer.material = Instantiate(Resources.Load("Prefabs/Characters/Materials/Ralvebex_TeroristWorker_Yellow")) as Material;
				
				// The helmet shares the body's material instance, so both always show the same
				// texture.
				if (m_Helmet) // Attach this material to the helmet as well
					m_Helmet.renderer.material = m_Body.renderer.material;
			break;
			
			// TeroristWorker Two
			case ECharTextureVariant.TERR_WORKER_TWO:
				m_Body.renderer.material = Instantiate(Resources.Load("Prefabs/Characters/Materials/Ralvebex_TeroristWorker_Blue")) as Material;

				if (m_Helmet) // Attach this material to the helmet as well
					m_Helmet.renderer.material = m_Body.renderer.material;
			break;
			
			
			// Operator texture
			case ECharTextureVariant.OPERATOR:
				m_Body.renderer.material = Instantiate(Resources.Load("Prefabs/Characters/Materials/Ralvebex_Soldier")) as Material;
			break;

        }


        // Store the body part materials on the character
        gameObject.GetComponent<CCharacter>().StoreBodyPartMaterials();

        // Return the gameobject that this character resolved into
        return gameObject;
    }

    // Change the variation of the char to the one that is passed in
    GameObject ChangeCharModel(string charPath)
    {
        // Remove them from the character list above descructions below, so that in case the char index changes depending on the amount of prefabs used, that we don't have dangling references.
        CCharacterManager.RemoveTerroristFromGlobVis(this.gameObject.GetComponent<CCharacter>());
		CCharacterManager.RemoveTerroristFromCharList(this.gameObject.GetComponent<CCharacter>());

        // Create new instance of the PKK
        GameObject l_NewChar = Instantiate(Resources.Load(charPath), this.transform.position, this.transform.rotation) as GameObject;

        // Only the Arab set gets this head roll, on about half of new instances.
        if (charPath == "Prefabs/Characters/TerroristArabSet") // Do this if the pkk should use the arabian as well as a det
            if (UnityEngine.Random.value > 0.5f) // Do this for only half of PKKs
            {
                Destroy(l_NewChar.transform.Find("Heads").gameObject);
                l_NewChar.transform.Find("HeadsArab").gameObject.name = "Heads";
                l_NewChar.transform.Find("Heads").gameObject.renderer.enabled = true;
            }
        

        // Carry over name, needed for other system stuff
        l_NewChar.name = gameObject.name;

        // Copy over char settings data to new char
        l_NewChar.GetComponent<CCharacter>().m_UseRandomStartPosDist = GetComponent<CCharacter>().m_UseRandomStartPosDist;

        l_NewChar.GetComponent<CCharData>().m_Weapon      = GetComponent<CCharData>().m_Weapon;
        l_NewChar.GetComponent<CCharData>().m_WeaponGroup = GetComponent<CCharData>().m_WeaponGroup;

        l_NewChar.GetComponent<CCharAI>().m_AIBehaviourType            = GetComponent<CCharAI>().m_AIBehaviourType;
        l_NewChar.GetComponent<CCharAI>().m_AIBehaviourSpecialType     = GetComponent<CCharAI>().m_AIBehaviourSpecialType;
        l_NewChar.GetComponent<CCharAI>().m_SpecialBehaviourDestination = GetComponent<CCharAI>().m_SpecialBehaviourDestination;

        // Called after m_Weapon and m_WeaponGroup are copied, so the copied weapon is equipped.
        // The handgun flag is then read from what was actually equipped.
        l_NewChar.GetComponent<CCharWeaponManager>().EquipStoredWeapon();
        l_NewChar.GetComponent<CCharacter>().SetHasHandgun(l_NewChar.GetComponent<CCharWeaponManager>().GetWeaponType() == EWeaponType.PISTOL);

		this.tag = "Untagged"; // Need to do this to stop it being cached again
		
        // This reads the old character's state, so it must happen before the Destroy below.
        l_NewChar.GetComponent<CCharacter>().ForceStateAfterInit(GetComponent<CCharStateManager>().GetCharState());

        Destroy(this.gameObject); // Deal with the original char
		
		// Must follow the list removals above, so the refreshed list does not pick up the old
		// character.
		CCharacterManager.RefreshTerroristList(); // NOW refresh, we needed to remove the ref to the old pkk first
		
		l_NewChar.GetComponent<CCharacter>().GetAnimationsFromMasterChar(); // Update the overriden anims so as to not suffer the bug caused by the new model creation

        // Kill triggers that referenced the old character are pointed at the new one.
        CKillTrigger.ReplaceChars(l_NewChar.GetComponent<CCharacter>()); // This replaces the references to the now deleted char if it was in the trigger

		return l_NewChar; // Return this for the parent call to use
    }

	public ECharHeadCover GetHeadCover()
	{
		return m_HeadCover;
	}
	
	public ECharTextureVariant GetTextureVariant()
	{
		return m_TextureVariant;
	}

    /// <summary>
    /// Null or empty leaves the current value. Any other string must exactly match an enum name, or
    /// Enum.Parse throws ArgumentException. The two setters below follow the same rule.
    /// </summary>
    public void SetCharVariant(string charVariant)
    {
        if (string.IsNullOrEmpty(charVariant)) // If it's null, assume an empty file entry possibly
            return;

        m_CharVariant = (ECharacterVariant)Enum.Parse(typeof(ECharacterVariant), charVariant);
    }

	// Set head cover from a string
	public void SetHeadCover(string headCover) 
    {
		if (string.IsNullOrEmpty(headCover)) // If it's null, assume an empty file entry possibly
			return;

        m_HeadCover = (ECharHeadCover)Enum.Parse(typeof(ECharHeadCover), headCover);
    }
	
	// Set the texture variant (visual variance) from a string
	public void SetTextureVariant(string textureVariant)
    {
		if (string.IsNullOrEmpty(textureVariant)) // If it's null, assume an empty file entry possibly
			return;

        m_TextureVariant = (ECharTextureVariant)Enum.Parse(typeof(ECharTextureVariant), textureVariant);
    }

    // Return a name that desribes the character as a variation.
    public string GetCharTypeScreenName()
    {
        // KEEP_CURRENT, OPERATOR and BOSS fall back to the African militia text.
        switch(m_CharVariant)
        {
            case ECharacterVariant.AFRICAN_MILITIA:
                return CText.GetText("ENEMY_TYPE_AFRICAN_MILITIA");   
            case ECharacterVariant.ARAB_MERCENARY:
                return CText.GetText("ENEMY_TYPE_ARAB_MERCENARY");
            case ECharacterVariant.TERR_WORKER:
                return CText.GetText ("ENEMY_TYPE_TERR_WORKER");  
            default:
                return CText.GetText("ENEMY_TYPE_AFRICAN_MILITIA");
        }
    }

}
