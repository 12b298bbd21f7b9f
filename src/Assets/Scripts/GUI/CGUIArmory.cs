/*
 * Runs an armory shop screen with six slots and a row of buttons. The slots show either a
 * scrolling window onto a filtered armory item list or, in upgrade mode, the upgrades of the
 * selected item. Picking a slot fills a text panel, a preview (a 3D model or a sprite), upgrade
 * stars and the buy button. Buying records the purchase, takes off the credits and redraws
 * everything. The single instance is stored statically in Awake, and the static entry points
 * (ArmoryOpened, RefreshAll, RefreshItemSlots and the others) reach the screen through it.
 * armoryActive is the only static member that checks whether that instance exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

public class CGUIArmory : MonoBehaviour
{
	//static variables
	static CGUIArmory				s_Instance = null;

	//script references
	public GameObject[]				m_ItemSlot;
	public UILabel					m_SelItemName;
	public UILabel					m_SelItemDesc;
	public UILabel					m_UpgradesList;
	public UISprite					m_PreviewImage;
	public UILabel					m_FilterButton;

	public UILabel					m_SelItemInArmory;
	public UILabel					m_SelItemUpgradeText;
	public UILabel					m_AvailableCreditsText;
	public UILabel					m_ItemCostText;
	public UISprite					m_ArrowMoveLeft;
	public UISprite					m_ArrowMoveRight;
	public UISprite[]				m_UpgradeStars;
	public GameObject				m_UpgradeButton;
	public GameObject				m_BuyButton;

	public GameObject				m_ExitButton;

	public GameObject				m_DbgAddCreditsButton;

	public GameObject				m_InAppPanel;


	//vars
	CInvItemDef[]					m_ShownItems = new CInvItemDef[6];
	/// <summary>
	/// NOTDEF is the starting filter value passed to CArmory and CGUIItemFilter. ChangeFilter
	/// replaces it with whatever CGUIItemFilter.ChangeFilter returns.
	/// </summary>
	EInvItemType					m_CurrFilterValue = EInvItemType.NOTDEF;

	bool							m_ShowingUpgrades = false; // flag to swap getting items from the upgrade pool vs. the items pool
	/// <summary>
	/// Pool index shown in the first slot. Slot i displays pool entry i + m_FirstItemShownIdx under
	/// the current filter.
	/// </summary>
	int								m_FirstItemShownIdx = 0;	// so we can scroll left and right through the pools
	/// <summary>
	/// Slot index from 0 to 5 into m_ShownItems, not a pool index, and -1 means nothing is
	/// selected. Upgrade mode reads the selected item through it, so it must stay valid while
	/// m_ShowingUpgrades is true.
	/// </summary>
	int								m_SelItemIdx = -1;

	/// <summary>
	/// Slot index of the chosen upgrade, which is also the upgrade index passed to CArmory.
	/// </summary>
	int								m_SelUpgradeIdx = -1;
	CItemUpgrade					m_SelectedUpgrade = null;


	GameObject						m_PreviewItemGO;
	/// <summary>
	/// Path of the model currently previewed. InitModelPreview compares against it to skip
	/// rebuilding the same model.
	/// </summary>
	string							m_CurrPrevItemPath = string.Empty;
	/// <summary>
	/// Captured in Start, then used as the rest scale for the count label's pop animation after a
	/// purchase.
	/// </summary>
	float							m_InitItemCountLabelScale;

	float							m_CurrPreviewModelScale;
	/// <summary>
	/// A value of -1 tells InitModelPreview to leave the model's rotation alone.
	/// </summary>
	float							m_PreviewXRot = 0f;
	float							m_PreviewYDelta;

	bool							m_ArmoryActive;

	//dynamic method calls
	void Awake()
	{
		// Set before any Start runs, so other scripts' Start can already use the static accessors.
		s_Instance = this;
	}

	void Start()
	{
		// Slots are filled first because the navigation wiring and later selection code read
		// m_ShownItems and the arrow state.
		RefreshItemSlots();
		RefreshFilterLabel();
		m_BuyButton.SetActive( false );
		m_UpgradeButton.SetActive( false );
		RefreshAvailableCredsText();
	    RefreshButtonKeyConnections();
		// Read once here, before any purchase has scaled the label for its pop animation.
		m_InitItemCountLabelScale = m_SelItemInArmory.transform.localScale.x;
		// The debug credit button only appears in debug builds, matching the guard inside
		// DbgAddCredits.
		m_DbgAddCreditsButton.SetActive( Debug.isDebugBuild );
	}


	//methods
	public static void ResetStaticVars()
	{
		s_Instance = null;
	}

	void ShowPrevItem()
	{
		// Also ignored in upgrade mode, where the slots show upgrades rather than pool entries.
		if( m_FirstItemShownIdx == 0 ) // no way to go lower than the first item index of course
			return;
		if( m_ShowingUpgrades == true )
			return;
		--m_FirstItemShownIdx;
		m_FirstItemShownIdx = Mathf.Max( 0, m_FirstItemShownIdx );
		RefreshItemSlots();
		RefreshPrevNextButtons();
	}	

	void ShowNextItem()
	{
		// Moves one item at a time, not a page, and stops once the last six are visible. With 10
		// items and first index 4, 4 + 6 = 10 <= 10 returns; with first index 3, 9 < 10 advances
		// to 4, showing pool entries 4 to 9.
		if( CArmory.GetArmoryItemCount( s_Instance.m_CurrFilterValue, false ) <= ( s_Instance.m_FirstItemShownIdx + 6 ) )
			return; // can't increment by page anymore!
		if( m_ShowingUpgrades == true )
			return;
		++m_FirstItemShownIdx;
		RefreshItemSlots();
		RefreshPrevNextButtons();
	}

	/// <summary>
	/// Keeps focus on the rightmost slot after scrolling, so holding right keeps paging. It only
	/// acts when a gamepad is connected on the listed platforms.
	/// </summary>
	void GamepadScrollRight()
	{
		if( CGamepadControls.IsGamepadConnected() == false )
			return;
		// only on mobile and store platforms
		if( Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer 
			&& Application.platform != RuntimePlatform.MetroPlayerARM && Application.platform != RuntimePlatform.MetroPlayerX64
			&& Application.platform != RuntimePlatform.MetroPlayerX86 )
			return;
		ShowNextItem();
		UICamera.selectedObject = transform.Find( "BottomPart/PoolSlot6" ).gameObject;
	}

	void GamepadScrollLeft()
	{
		if( CGamepadControls.IsGamepadConnected() == false )
			return;
		// only on mobile and store platforms
		if( Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer 
			&& Application.platform != RuntimePlatform.MetroPlayerARM && Application.platform != RuntimePlatform.MetroPlayerX64
			&& Application.platform != RuntimePlatform.MetroPlayerX86 )
			return;
		// Focus goes to the leftmost slot, mirroring GamepadScrollRight.
		ShowPrevItem();
		UICamera.selectedObject = transform.Find( "BottomPart/PoolSlot1" ).gameObject;
	}

	void RefreshPrevNextButtons()
	{
		// Uses the same bound as ShowNextItem. With 10 items, the right arrow shows while the
		// first index is below 4.
		m_ArrowMoveLeft.enabled = m_FirstItemShownIdx == 0 ? false : true; // hide the left arrow
		// hide the right arrow
		m_ArrowMoveRight.enabled = ( m_FirstItemShownIdx + 6 ) < CArmory.GetArmoryItemCount( m_CurrFilterValue, false ) ? true : false;
	}

	/// <summary>
	/// Called from outside after credits or stock change. It redraws the credits, the text panel,
	/// the stars and the slots without changing the selection.
	/// </summary>
	public static void RefreshAll()
	{
		s_Instance.RefreshAvailableCredsText();
		s_Instance.RefreshItemTextWindow();
		s_Instance.RefreshPreviewWindowText();
		CGUIArmory.RefreshItemSlots();
	}

	void DeselectItem()
	{
		m_SelItemIdx = -1;
		RefreshItemTextWindow();
		RefreshPreviewWindowText();
	}

	void PoolSlotItemSelectedMO( GameObject initedBy )
	{
		// Mouse-over routes to the same selection path as a click; both pass a flag that the
		// selection code does not read.
		PoolSlotItemSelected( initedBy, false );
	}

	void PoolSlotItemSelectedClick( GameObject initedBy )
	{
		PoolSlotItemSelected( initedBy, true );
	}

	/// <summary>
	/// Maps the slot object's name to a slot index, so "PoolSlot3" becomes slot 2 and any other
	/// name is ignored. In upgrade mode the slot picks the upgrade of the still-selected item. In
	/// item mode it changes m_SelItemIdx, and choosing the already-selected slot or an empty one
	/// does nothing.
	/// </summary>
	void PoolSlotItemSelected( GameObject initedBy, bool equipIfAlreadySel = false )
	{
		int prevUpgradeIdx = s_Instance.m_SelItemIdx; // store this before updating
		int givenSlot = -1;
		// get the item it represents given the idx
		switch( initedBy.name )
		{
			case "PoolSlot1": givenSlot = 0; break;
			case "PoolSlot2": givenSlot = 1; break;
			case "PoolSlot3": givenSlot = 2; break;
			case "PoolSlot4": givenSlot = 3; break;
			case "PoolSlot5": givenSlot = 4; break;
			case "PoolSlot6": givenSlot = 5; break;
			default: return;
		}

		if( m_ShowingUpgrades == true ) // we're cycling through upgrade slots
		{
			// The item comes from m_SelItemIdx, which stays put while upgrades are shown; only the
			// upgrade index changes.
			m_SelectedUpgrade = CArmory.GetArmoryItemUpgrade( m_ShownItems[m_SelItemIdx], givenSlot );
			m_SelUpgradeIdx = givenSlot;
			ShowBuyButton( CanBuyUpgrade( m_SelectedUpgrade ) );
		}
		else // we're browsing weapon slots
		{
			// Stops a hover followed by a click on the same slot from redrawing the panel and
			// preview again.
			if( prevUpgradeIdx == givenSlot ) // basically an equip item func, so don't send unless new weap idx
				return;

			if( m_ShownItems[givenSlot] == null ) // empty slot, nothing to select
				return;

			m_SelItemIdx = givenSlot; // set the new select weap idx
			ShowBuyButton( CanBuyItem( m_ShownItems[givenSlot] ) );
		}
		// Both panels are redrawn after the selection state is updated, since they read
		// m_SelItemIdx and m_SelectedUpgrade.
		RefreshItemTextWindow();
		RefreshPreviewWindowText();
	}

	/// <summary>
	/// Clears every field, then refills from the selected upgrade or the selected item. In item
	/// mode it also sets the preview parameters before choosing between a 3D model and a sprite.
	/// The cost line is built last so it can be coloured against the current credits.
	/// </summary>
	void RefreshItemTextWindow()
	{
		int selItemIdx = s_Instance.m_SelItemIdx;
		bool boughtOne = false;
		string buyText = string.Empty;
		int costCredits = 0;
		m_PreviewImage.enabled = false;
		m_SelItemName.text = string.Empty;
		m_SelItemDesc.text = string.Empty;
		m_ItemCostText.text = string.Empty;
		m_UpgradesList.text = string.Empty;

		if( m_SelItemIdx == -1 )
		{
			// With no selection the preview model is torn down as well.
			InitModelPreview( string.Empty );
			return;
		}

		// if there isn't even a selected weap, then don't bother
		if( m_ShowingUpgrades == true )
		{			
			if( m_SelectedUpgrade )
			{
				m_SelItemName.text = CText.GetText( m_SelectedUpgrade.m_ItemName );
				m_SelItemDesc.text = CText.GetText( m_SelectedUpgrade.m_ItemDesc );
				costCredits = m_SelectedUpgrade.m_ItemCreditsCost;
				// An upgrade that is already bought shows a bought note instead of a price. It
				// also skips the insufficient-credits warning below.
				boughtOne = CArmory.IsArmoryItemUpgradeBought( m_ShownItems[m_SelItemIdx], m_SelUpgradeIdx );
				if( boughtOne == true )
				{
					buyText = CText.GetText( "ARMORY_SCREEN_UPGRADE_BOUGHT" );
				}
				else
					buyText = CText.GetText( "ARMORY_SCREEN_ITEM_COST" ) + " " + costCredits;

				m_UpgradesList.text = CText.GetText( "UPGRADE_EFFECT" ) + " " + m_SelectedUpgrade.GetUpgradeDescriptionString( false ) + "\n" +
					CText.GetText( "ARMORY_UPGRADE_NOTE" );
					
			}
		}
		else if( selItemIdx >= 0 && m_ShownItems[selItemIdx] )
		{
			m_SelItemName.text = CText.GetText( m_ShownItems[selItemIdx].m_ItemName );
			m_SelItemDesc.text = CText.GetText( m_ShownItems[selItemIdx].m_ItemDescription );
			if( m_ShownItems[selItemIdx].m_ItemType == EInvItemType.WEAPONS )
				m_SelItemDesc.text += "\n\n" + CWeaponData.GetWeaponTypeSpecsDescription( CWeaponList.GetWeaponTypeForListEntry( m_ShownItems[selItemIdx].m_WeaponListEntry ) );

			string itemModelPath = m_ShownItems[selItemIdx].m_PreviewModelPath;
			// The scale, rotation and height offset must be stored before InitModelPreview runs,
			// because it applies them to the new model.
			m_CurrPreviewModelScale = m_ShownItems[selItemIdx].m_PreviewModelScale;
			m_PreviewXRot = m_ShownItems[selItemIdx].m_PreviewXRot;
			m_PreviewYDelta = m_ShownItems[selItemIdx].m_PreviewYDelta;
			if( string.IsNullOrEmpty( itemModelPath ) == false )
				InitModelPreview( itemModelPath );
			else
				ShowPreviewImage();
			costCredits = m_ShownItems[selItemIdx].m_ItemCreditsCost;
			buyText = CText.GetText( "ARMORY_SCREEN_ITEM_COST" ) + " " + costCredits;
			// An empty string means no upgrades are installed, and the installed list stays blank.
			string upgrStars = m_ShownItems[selItemIdx].GetAllUpgradesText();
			if( string.IsNullOrEmpty( upgrStars ) == false ) // not 0
			{
				m_UpgradesList.text = CText.GetText( "UPGRADE_INSTALLED" ) + "\n" + upgrStars;
			}
		}

		// render the buy text, we handle it this way so it's easier to colorize
		if( string.IsNullOrEmpty( buyText ) == false ) // not 0
		{
			// The values are bracketed colour tags closed by [-]. With a cost of 500 and 300
			// credits, the price gets the insufficient-credits suffix; with 500 or more credits it
			// gets the other colour.
			if( costCredits > CCredits.GetCurrent() && boughtOne == false )
				m_ItemCostText.text = string.Empty + buyText + "[cc0000] - " + CText.GetText( "ARMORY_SCREEN_INSUF_CREDS" ) + "[-]";
			else
				m_ItemCostText.text = "[aaffaa]" + buyText + "[-]";
		}
	}

	/// <summary>
	/// Redraws the owned-count line and the upgrade stars for the selected item, and shows or hides
	/// the upgrade button. Every star is hidden first, so only the first maxUpgradeCount are
	/// visible afterwards.
	/// </summary>
	void RefreshPreviewWindowText()
	{
		// update the armory info?
		for( int i = 0; i < m_UpgradeStars.Length; ++i )
			m_UpgradeStars[i].gameObject.SetActive( false );

		if( m_SelItemIdx == -1 )
		{
			m_SelItemInArmory.text = string.Empty;
			m_SelItemUpgradeText.text = string.Empty;
			return;
		}
		
		if( m_ShowingUpgrades == true ) // we're cycling through upgrade slots
		{
			m_SelItemInArmory.text = string.Empty;
			m_SelItemUpgradeText.text = string.Empty;
		}
		else
		{
			CInvItemDef item = m_ShownItems[m_SelItemIdx];

			// The grenade enhancer shows a "has item" note once at least one is owned; with none
			// owned it falls through to the plain count line. Experience points show the player's
			// XP instead of a count.
			if( item.name == "GrenadeEnhancer" && CArmory.GetAvailableItemCount( item ) > 0 )
				m_SelItemInArmory.text = CText.GetText( "ARMORY_HAS_ITEM" );
			else if( item.name == "ExperiencePoints" )
				m_SelItemInArmory.text = CText.GetText( "EXPERIENCE_POINTS_ABBREV" ) + ": " + CExperiencePoints.GetCurrent();
			else
				m_SelItemInArmory.text = CText.GetText( "ARMORY_SCREEN_ITEM_COUNT" ) + " " + CArmory.GetAvailableItemCount( item );

			int maxUpgradeCount = CArmory.GetArmoryItemMaxUpgradesCount( item );
			// The upgrade button only appears for items that have upgrades, which also rewires
			// gamepad navigation.
			ShowUpgradeButton( maxUpgradeCount > 0 );
			if( maxUpgradeCount == 0 ) // no upgrades
			{
				m_SelItemUpgradeText.text = CText.GetText( "ARMORY_SCREEN_ITEM_NO_UPGRADES" );
			}
			else
			{
				m_SelItemUpgradeText.text = CText.GetText( "ARMORY_SCREEN_UPGRADE_TEXT" );
				// m_UpgradeStars needs at least as many entries as the largest upgrade count.
				// Bought upgrades are drawn yellow, and the rest are white at 0.15 alpha.
				for( int i = 0; i < maxUpgradeCount; ++i )
				{
					m_UpgradeStars[i].gameObject.SetActive( true );
					if( CArmory.IsArmoryItemUpgradeBought( item, i ) == true )
						m_UpgradeStars[i].color = Color.yellow;
					else
						m_UpgradeStars[i].color = new Color( 1f, 1f, 1f, 0.15f );
				}
			}
		}
	}

	/// <summary>
	/// Used when the item has no preview model. Any existing model is removed first, so the sprite
	/// and a 3D preview are never shown together.
	/// </summary>
	static void ShowPreviewImage()
	{
		if( s_Instance.m_PreviewItemGO ) // remove preview model if any
			s_Instance.InitModelPreview( string.Empty );

		s_Instance.m_PreviewImage.enabled = true;
		if( s_Instance.m_SelItemIdx >= 0 )
		{
			s_Instance.m_PreviewImage.enabled = true;
			s_Instance.m_PreviewImage.spriteName = s_Instance.m_ShownItems[s_Instance.m_SelItemIdx].m_ItemBitmapName;
			// MakePixelPerfect resets the sprite to its native size, so the halving that follows
			// does not build up over repeated calls.
			s_Instance.m_PreviewImage.MakePixelPerfect();
            s_Instance.m_PreviewImage.transform.localScale *= 0.5f;
		}
	}

	void RefreshAvailableCredsText()
	{
		m_AvailableCreditsText.text = CText.GetText( "MISSION_STATS_CREDITS" ) + " " + CCredits.GetCurrent();
	}

	/// <summary>
	/// Builds or swaps the 3D preview model. Passing the same path while a model exists does
	/// nothing, and an empty path destroys the model and clears the stored path. The stored scale,
	/// rotation and height offset from the selected item are applied to the returned object.
	/// </summary>
	public void InitModelPreview( string itemPath )
	{
		m_PreviewImage.enabled = false;
		if( m_CurrPrevItemPath == itemPath && m_PreviewItemGO )
			return;
		
		if( string.IsNullOrEmpty( itemPath ) == true )
		{
			if( m_PreviewItemGO ) // remove preview model if any
				Destroy( m_PreviewItemGO );
			m_PreviewItemGO = null;
			m_CurrPrevItemPath = string.Empty;
			return;
		}

		m_CurrPrevItemPath = itemPath;
		// The current object is handed back to CItemPreview, and whatever it returns becomes the
		// tracked preview.
		m_PreviewItemGO = CItemPreview.PreviewModel( itemPath, m_PreviewItemGO );
		m_PreviewItemGO.transform.localPosition += Vector3.up * m_PreviewYDelta;
		m_PreviewItemGO.transform.localScale *= m_CurrPreviewModelScale;
		// In playable levels the root and its direct children are moved to the GUI camera's layer.
		// foreach over a Transform visits direct children only.
		if( CLevelInit.IsPlayableLvl() )
		{
			m_PreviewItemGO.layer = LayerMask.NameToLayer( "GUI Cam" );
			foreach( Transform child in m_PreviewItemGO.transform )
			{
				child.gameObject.layer = LayerMask.NameToLayer( "GUI Cam" );
			}
		}
		if( m_PreviewXRot != -1 )
		{
			m_PreviewItemGO.transform.localEulerAngles = new Vector3( m_PreviewXRot, m_PreviewItemGO.transform.localRotation.y, m_PreviewItemGO.transform.localRotation.z );
		}
	}

    IEnumerator PreviewModelDelayed( string itemPath, float delay )
    {
        yield return new WaitForSeconds( delay );
        m_PreviewItemGO = CItemPreview.PreviewModel( itemPath, m_PreviewItemGO );
    }

	/// <summary>
	/// The button is toggled before the navigation is rewired, because RefreshButtonKeyConnections
	/// reads activeInHierarchy.
	/// </summary>
	void ShowBuyButton( bool show )
	{
		GameObject buyButton = m_BuyButton;
		buyButton.SetActive( show );
		RefreshButtonKeyConnections();
		if( show == true )
			CText.RefreshLabelTexts();
	}

	void ShowUpgradeButton( bool show )
	{
		GameObject upButton = m_UpgradeButton;
		upButton.SetActive( show );
		RefreshButtonKeyConnections();
		if( show == true )
			CText.RefreshLabelTexts();
	}

	/// <summary>
	/// Fails on a null upgrade or one already bought; otherwise credits must be at least the cost.
	/// A cost of 200 with exactly 200 credits passes.
	/// </summary>
	bool CanBuyUpgrade( CItemUpgrade upgrade )
	{
		if( upgrade == null )
			return false;
		if( CArmory.IsArmoryItemUpgradeBought( m_ShownItems[m_SelItemIdx], m_SelUpgradeIdx ) == true )
			return false;
		if( CCredits.GetCurrent() >= upgrade.m_ItemCreditsCost )
			return true;
		return false;
	}

	/// <summary>
	/// The grenade enhancer is refused once the saved per-player bought flag is set. The cost
	/// compared is that of the selected upgrade in upgrade mode, or else that of the selected
	/// slot's item.
	/// </summary>
	bool CanBuyItem( CInvItemDef item )
	{
		if( m_ShownItems[m_SelItemIdx].name == "GrenadeEnhancer" && CTools.RestoreBool( "Inv_GrenadeEnhancementBought", 
			false, CPlayerID.GetPlayerName() ) == true )
			return false;
		int itemCreds = 0;
		if( m_ShowingUpgrades == true )
			itemCreds = m_SelectedUpgrade.m_ItemCreditsCost;
		else
			itemCreds = m_ShownItems[m_SelItemIdx].m_ItemCreditsCost;
		if( CCredits.GetCurrent() >= itemCreds )
			return true;
		return false;
	}

	/// <summary>
	/// Records the purchase, runs any control event attached to the item, logs it and deducts the
	/// credits. It then redraws and decides whether the buy button stays. The credit deduction
	/// comes after the purchase is recorded, so the redraws already see both changes.
	/// </summary>
	void BuySelected()
	{
		int itemCreds = 0;
		if( m_ShowingUpgrades == true )
		{
			if( m_SelectedUpgrade == null )
				return;

			itemCreds = m_SelectedUpgrade.m_ItemCreditsCost;
			CArmory.SetArmoryItemUpgradeBought( m_ShownItems[m_SelItemIdx], m_SelUpgradeIdx, true );
			CAnalytics.LogEvent( EAnalyticsEvent.UPGRADE_BOUGHT, "upgrade bought", m_SelectedUpgrade.m_ItemName );
		}
		else
		{
			// Returns before any credits are touched when nothing is selected.
			if( m_SelItemIdx == -1 )
				return;

			itemCreds = m_ShownItems[m_SelItemIdx].m_ItemCreditsCost;
			CArmory.AddArmoryBoughtItem( m_ShownItems[m_SelItemIdx], 1 ); // add one
			CAnalytics.LogEvent( EAnalyticsEvent.UPGRADE_BOUGHT, "item bought", m_ShownItems[m_SelItemIdx].m_ItemName );

			// special control event?
			if( string.IsNullOrEmpty( m_ShownItems[m_SelItemIdx].m_ControlEventOnBuy ) == false )
			{
				CControlEvents.ProcessControlEvents( m_ShownItems[m_SelItemIdx].m_ControlEventOnBuy, -1, false, Vector3.zero, -1, string.Empty );
			}
		}
		
		CAnalytics.LogEvent( EAnalyticsEvent.CREDITS_SPENT, "credits amount", itemCreds.ToString() );

		// Adds a negative amount, so 1000 credits minus a cost of 250 leaves 750.
		CCredits.Add( -itemCreds); // deduct the credits, because hey, it's a purchase!
		RefreshItemTextWindow();
		RefreshPreviewWindowText();
		RefreshAvailableCredsText();

		GA.API.Design.NewEvent( "Armory:ItemBought:" + m_ShownItems[m_SelItemIdx].m_ItemName );
		// if we can't buy anymore, hide the buy button
        if ( m_ShowingUpgrades == true )
        {
			// Running ShowUpgrades again redraws the upgrade slots, so the one just bought shows
			// dimmed.
			ShowUpgrades(); // apparently not switching to the normal one, so we rerun the SHOW again to fix it
			ShowBuyButton( CanBuyUpgrade( m_SelectedUpgrade ) );
		}
        else
        {
            CGUIArmory.RefreshItemSlots();
			ShowBuyButton( CanBuyItem( m_ShownItems[m_SelItemIdx] ) );
        }
        RefreshButtonKeyConnections();
		// if the buy button is hidden due to lack of items/upgrade/can't buy anymore, hightlight either upgrade or exit
		if( m_BuyButton.activeInHierarchy == false )
		{
			if( m_ShowingUpgrades == true )
				UICamera.selectedObject = m_UpgradeButton;
			else
				UICamera.selectedObject = m_ExitButton;
		}
		// The count label is enlarged by 1.5 and then tweened back to its start scale over 0.25
		// seconds, as a purchase cue.
		m_SelItemInArmory.gameObject.transform.localScale = new Vector3( m_InitItemCountLabelScale + 1.5f,
			m_InitItemCountLabelScale + 1.5f, 1.0f );
		TweenScale.Begin( m_SelItemInArmory.gameObject, 0.25f, Vector3.one * m_InitItemCountLabelScale );
        CLevelInit.SavePS3WiiURegistry();
	}

	/// <summary>
	/// ExitArmory runs first to drop the selection and upgrade mode, which also clears
	/// m_ArmoryActive. The list then restarts at the first entry of the new filter.
	/// </summary>
	void ChangeFilter()
	{
		GA.API.Design.NewEvent( "Armory:FilterUsed" );
		ExitArmory();
		m_CurrFilterValue = CGUIItemFilter.ChangeFilter( s_Instance.m_CurrFilterValue );
		RefreshFilterLabel();
		m_FirstItemShownIdx = 0;
		RefreshItemSlots();
	}

	public static void RefreshFilterLabel()
	{
		CGUIItemFilter.RefreshFilterLabel( s_Instance.m_CurrFilterValue, s_Instance.m_FilterButton );
	}

	/// <summary>
	/// Fills each slot from the pool at i + m_FirstItemShownIdx. Empty pool positions hide the icon
	/// and name. The count shows the bought number only when above zero. m_ShownItems has six
	/// entries, so m_ItemSlot may hold at most six slots. The arrows are refreshed last because
	/// they depend on the new offset.
	/// </summary>
	public static void RefreshItemSlots()
	{
		for( int i = 0; i < s_Instance.m_ItemSlot.Length; ++i )
		{
			if( s_Instance.m_ItemSlot[i] ) // do we have an item pool obj here?
			{
				// grab the uitexture and uilabel obj
				UISprite texture = s_Instance.m_ItemSlot[i].transform.Find( "Icon" ).gameObject.GetComponent<UISprite>();
				UILabel itemNameText = s_Instance.m_ItemSlot[i].transform.Find( "ItemName" ).gameObject.GetComponent<UILabel>();
				UILabel itemCountText = s_Instance.m_ItemSlot[i].transform.Find( "ItemCount" ).gameObject.GetComponent<UILabel>();
				s_Instance.m_ShownItems[i] = CArmory.GetArmoryItem( i + s_Instance.m_FirstItemShownIdx, s_Instance.m_CurrFilterValue, false ); // get me the item!
				if( s_Instance.m_ShownItems[i] && texture ) // found it! render it
				{
					itemNameText.enabled = true;
					itemNameText.text = CText.GetText( s_Instance.m_ShownItems[i].m_ItemName );
					texture.enabled = true;
					texture.spriteName = s_Instance.m_ShownItems[i].m_ItemBitmapName;
					texture.color = Color.white;
					itemNameText.color = Color.black;
					int itemCount = CArmory.GetArmoryBoughtCount( s_Instance.m_ShownItems[i] );
					itemCountText.text = itemCount > 0 ? itemCount.ToString() : string.Empty;
					texture.MakePixelPerfect();
                    texture.transform.localPosition = new Vector3( 0f, 10f, -5.1f );
				}
				else
				{	// element not found, remove the image
					texture.enabled = false;
					itemNameText.enabled = false;
				}
			}
		}
		s_Instance.RefreshPrevNextButtons();
	}

	/// <summary>
	/// Flips between the item pool and the selected item's upgrades in the same six slots.
	/// </summary>
	void ToggleUpgrades()
	{
		if( m_ShowingUpgrades == true )
			HideUpgrades();
		else
			ShowUpgrades();
	}

	/// <summary>
	/// Restores the item labels and buy state, then redraws the slots from the pool. If the upgrade
	/// button is hidden, focus moves to exit.
	/// </summary>
	void HideUpgrades()
	{
		m_ShowingUpgrades = false;
		m_SelectedUpgrade = null;
		m_BuyButton.transform.Find( "Label" ).GetComponent<UILabel>().text = CText.GetText( "ARMORY_SCREEN_BUY" );
		m_UpgradeButton.transform.Find( "Label" ).GetComponent<UILabel>().text = CText.GetText( "ARMORY_SCREEN_UPGRADE_SHOW" );
		ShowBuyButton( CanBuyItem( m_ShownItems[m_SelItemIdx] ) );
		RefreshItemSlots();
		RefreshItemTextWindow();
		RefreshPreviewWindowText();
		RefreshAvailableCredsText();
        RefreshButtonKeyConnections();
		if( m_UpgradeButton.activeInHierarchy == false )
			UICamera.selectedObject = m_ExitButton;
	}

	/// <summary>
	/// Switches the slots to the selected item's upgrades and sets upgrade-mode labels. Bought
	/// upgrades are drawn at 0.25 alpha. The buy button stays hidden until an upgrade is picked.
	/// </summary>
	void ShowUpgrades()
	{
		GA.API.Design.NewEvent( "Armory:ViewedUpgrades" );
		m_ShowingUpgrades = true;
		m_BuyButton.transform.Find( "Label" ).GetComponent<UILabel>().text = CText.GetText( "ARMORY_SCREEN_BUY_UPGRADE" );
		m_UpgradeButton.transform.Find( "Label" ).GetComponent<UILabel>().text = CText.GetText( "ARMORY_SCREEN_UPGRADE_HIDE" );
		// we don't know if we can buy an upgrade yet, until we pick one, so always hide the buy button
		m_BuyButton.SetActive( false );
        RefreshButtonKeyConnections();

		for( int i = 0; i < m_ItemSlot.Length; ++i )
		{
				// The selected item is read before m_ShownItems[i] is refetched below. That
				// refetch uses the same filter and offset, so the selected entry keeps its pool
				// position.
				CItemUpgrade upgrade = CArmory.GetArmoryItemUpgrade( m_ShownItems[m_SelItemIdx], i );
				if( m_ItemSlot[i] ) // do we have an item pool obj here?
				{
					bool alreadyBought = CArmory.IsArmoryItemUpgradeBought( m_ShownItems[m_SelItemIdx], i );
					// grab the uitexture and uilabel obj
					UISprite texture = m_ItemSlot[i].transform.Find( "Icon" ).gameObject.GetComponent<UISprite>();
					UILabel itemCountText = m_ItemSlot[i].transform.Find( "ItemCount" ).gameObject.GetComponent<UILabel>();
					itemCountText.text = string.Empty;
					UILabel itemNameText = m_ItemSlot[i].transform.Find( "ItemName" ).gameObject.GetComponent<UILabel>();
					m_ShownItems[i] = CArmory.GetArmoryItem( i + m_FirstItemShownIdx, m_CurrFilterValue, false ); // get me the item!
					if( alreadyBought == true )
					{
						texture.color = new Color( 1f, 1f, 1f, 0.25f );
						itemNameText.color = new Color( 0f, 0f, 0f, 0.25f );
					}
					else
					{
						texture.color = new Color( 1f, 1f, 1f, 1f );
						itemNameText.color = Color.black;
					}

					if( upgrade && texture ) // found it! render it
					{
						itemNameText.enabled = true;
						itemNameText.text = CText.GetText( upgrade.m_ItemName );
						texture.enabled = true;
						texture.spriteName = upgrade.m_ItemSpriteName;
						texture.MakePixelPerfect();
                        texture.transform.localPosition = new Vector3( 0f, 10f, -5.1f );
					}
					else
					{	// element not found, remove the image
						texture.enabled = false;
						itemNameText.enabled = false;
					}
				}
		}
	}

	/// <summary>
	/// Static wrapper so other scripts can rewire navigation after changing button visibility.
	/// </summary>
	public static void RefreshKeysConnection()
	{
		s_Instance.RefreshButtonKeyConnections();
	}

	/// <summary>
	/// Chains filter, upgrade, buy and exit for gamepad left and right, skipping hidden buttons.
	/// With upgrade hidden and buy shown, filter goes right to buy, exit goes left to buy and buy
	/// goes left to filter.
	/// </summary>
	void RefreshButtonKeyConnections()
	{
		UIButtonKeys exitKeys = m_ExitButton.GetComponent<UIButtonKeys>();
		UIButtonKeys buyKeys = m_BuyButton.GetComponent<UIButtonKeys>();
		UIButtonKeys upgrKeys = m_UpgradeButton.GetComponent<UIButtonKeys>();
		UIButtonKeys filterKeys = m_FilterButton.transform.parent.GetComponent<UIButtonKeys>();

		if( m_UpgradeButton.activeInHierarchy == true )
			filterKeys.selectOnRight = upgrKeys;
		else if( m_BuyButton.activeInHierarchy == true )
			filterKeys.selectOnRight = buyKeys;
		else
			filterKeys.selectOnRight = exitKeys;

		if( m_BuyButton.activeInHierarchy == true )
			exitKeys.selectOnLeft = buyKeys;
		else if( m_UpgradeButton.activeInHierarchy == true )
			exitKeys.selectOnLeft = upgrKeys;
		else
			exitKeys.selectOnLeft = filterKeys;

		if( m_UpgradeButton.activeInHierarchy == true )
			buyKeys.selectOnLeft = upgrKeys;
		else
			buyKeys.selectOnLeft = filterKeys;

		if( m_BuyButton.activeInHierarchy == true )
			upgrKeys.selectOnRight = buyKeys;
		else
			upgrKeys.selectOnRight = exitKeys;
	}

	/// <summary>
	/// Adds 100 credits per press and has no effect outside debug builds.
	/// </summary>
	void DbgAddCredits()
	{
		if( Debug.isDebugBuild == true )
		{
			CCredits.Add( 100 );
			RefreshAvailableCredsText();
		}
	}

	public static void ExitArmorySt()
	{
		s_Instance.ExitArmory();
	}

    /// <summary>
    /// Puts the screen back to its idle state. It destroys the preview model, leaves upgrade mode,
    /// restores the button labels, clears the selection and hides both action buttons. The slots
    /// are redrawn with no selection.
    /// </summary>
    void ExitArmory()
	{
        if( s_Instance )
            s_Instance.m_ArmoryActive = false;
		// remove the preview model
		if( m_PreviewItemGO )
			Destroy( m_PreviewItemGO );
		//init stuff back to normal
		m_ShowingUpgrades = false;
		m_SelectedUpgrade = null;
		m_BuyButton.transform.Find( "Label" ).GetComponent<UILabel>().text = CText.GetText( "ARMORY_SCREEN_BUY" );
		m_UpgradeButton.transform.Find( "Label" ).GetComponent<UILabel>().text = CText.GetText( "ARMORY_SCREEN_UPGRADE_SHOW" );
		m_PreviewItemGO = null;
		m_SelItemIdx = -1;
		m_ShowingUpgrades = false;
		RefreshItemSlots();
		RefreshPreviewWindowText();
		RefreshItemTextWindow();
		ShowBuyButton( false );
		ShowUpgradeButton( false );
	}

	/// <summary>
	/// The armory is reset before its own object is deactivated, so no preview model stays behind
	/// while the in-app panel is shown.
	/// </summary>
	void OpenInappMenu()
	{
		CGUIInapp.Open();
        ExitArmory();
		m_InAppPanel.SetActive( true );
        this.gameObject.SetActive( false );
	}

	/// <summary>
	/// Marks the screen active and selects slot 0. The slots are filled before the text panels
	/// because those read m_ShownItems. Focus goes to PoolSlot1 so the gamepad starts on the first
	/// entry.
	/// </summary>
	public static void ArmoryOpened()
	{
        s_Instance.m_ArmoryActive = true;
		s_Instance.m_SelItemIdx = 0; // select the first item
		RefreshItemSlots();
		s_Instance.RefreshPreviewWindowText();
		s_Instance.RefreshItemTextWindow();
		// select the first entry
		UICamera.selectedObject = s_Instance.transform.Find( "BottomPart/PoolSlot1" ).gameObject;
		s_Instance.ShowBuyButton( s_Instance.CanBuyItem( s_Instance.m_ShownItems[s_Instance.m_SelItemIdx] ) );
		CText.RefreshLabelTexts();
	}

	public static void ToggleGamePadIcons( bool enable )
	{
		// The parameter is overwritten with false, so each call disables both gamepad icons.
		enable = false;
		s_Instance.gameObject.transform.Find( "BottomPart/ButtonBuy/GamePad" ).GetComponent<UISprite>().enabled = enable;
		s_Instance.gameObject.transform.Find( "TopPart/ButtonBuyCredits/GamePad" ).GetComponent<UISprite>().enabled = enable;
	}

	//accessors
    public static bool armoryActive
    {
        // Returns false when no instance exists, for example after ResetStaticVars.
        get
        {
			if( !s_Instance )
				return false;
            return s_Instance.m_ArmoryActive;
        }
        // A set with no instance present is dropped.
        set
        {
			if( s_Instance )
				s_Instance.m_ArmoryActive = value;
        }
    }
}
