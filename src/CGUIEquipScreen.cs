/*
 * Drives the pre-mission equip screen, where the player moves items between the shared armory and
 * the inventories of four characters before the level starts. A single instance, cached in Awake,
 * backs static methods that UI buttons and other classes call. The screen shows a six-item
 * scrolling window of armory items and the active character's five inventory slots. Equipping,
 * removing, scrolling, filtering or changing character updates shared selection and scroll state,
 * then redraws the inventory slots, the selected-item panel and the pool slots. Show(true) must
 * run before the other calls, because it picks the first character, auto-equips and fills the
 * views.
 */
using UnityEngine;
using System.Collections;

public class CGUIEquipScreen : MonoBehaviour {
	/// <summary>
	/// Every static member dereferences this without a check, so calling one before Awake or after
	/// ResetStaticVars throws a NullReferenceException.
	/// </summary>
	private static CGUIEquipScreen s_Instance;
	
	public GameObject m_ArmoryPanel;
	public UIButton[] m_PoolItemSlots;
	
	/// <summary>
	/// Visible window into the filtered armory list; entry i backs m_PoolItemSlots[i], and null
	/// means that slot is drawn empty.
	/// </summary>
	private CInvItemDef[] m_ShownPoolItems = new CInvItemDef[6];
	/// <summary>
	/// Offset into the filtered armory list where the visible window starts; it is reset to 0
	/// whenever the filter changes.
	/// </summary>
	private int m_FirstPoolItemShownIdx = 0;
	
	public GameObject m_WarningPanel;
	public UISprite m_PreviewImage;
	public UILabel m_WarningLabel;
	public UILabel m_SelItemName;
	public UILabel m_SelItemDesc;
	public UILabel m_SelItemCount;
	public UILabel m_SelItemCountEquipped;
	public UISprite m_ArrowMoveLeft;
	public UISprite m_ArrowMoveRight;
	public UISprite m_ActiveCharFace;
	public UILabel m_ActiveCharName;
	public UILabel m_FilterButton;
	public UIButton m_EquipButton;
	public UIButton m_RemoveButton;
	public UILabel m_ControlsInfoText;
	public UILabel m_EquipText;
	public GameObject m_ExitButton;
	public Texture m_SpeculareReplaceTxtr;
	
	private bool m_IsActive = false;
	/// <summary>
	/// True when the active character starts asleep; equipping is then refused and pool icons are
	/// dimmed.
	/// </summary>
	private bool m_CurrCharUnavailable = false;
	private CCharInventory m_ActiveCharInv;
	private int m_ActiveCharIdx = 0;
	private EInvItemType m_CurrFilterValue = EInvItemType.NOTDEF;
	/// <summary>
	/// Index into m_ShownPoolItems, not into the armory; -1 means nothing is selected.
	/// </summary>
	private int m_SelItemIdx = -1;
	private GameObject m_PreviewItemGO = null;
	private string m_CurrPrevItemPath = null;
	private float m_CurrPreviewModelScale;
	
	/// <summary>
	/// A value of -1 tells InitModelPreview to leave the model's X rotation unchanged.
	/// </summary>
	private float m_PreviewXRot = 0f;
	private float m_PreviewYDelta = 0f;
	
	public UIButton[] m_ActiveCharInvSlots = new UIButton[5];
	
	private GameObject m_AnchorBottom;
	private GameObject m_AnchorCenter;
	private GameObject m_AnchorTop;
	
	/// <summary>
	/// The object deactivates itself right after setup, so the screen stays hidden until Show(true)
	/// is called.
	/// </summary>
	void Awake() {
		s_Instance = this;
		Transform gui2dCamTrans = transform.Find("2D Camera");
		gui2dCamTrans.camera.orthographicSize = CTools.GetGUIOrtographicsSizeByPlatformAndAspect();
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Clears the singleton; the static methods cannot be used until another instance runs Awake.
	/// </summary>
	public static void ResetStaticVars () {
		s_Instance = null;
	}
	
	/// <summary>
	/// Leaving is blocked until every operator has a primary weapon; the info text then fades from
	/// clear to white over half a second as a prompt.
	/// </summary>
	public static void PressedExit() {
		
		if (!CCharInventory.AllOperatorsHavePrimWeapons()) {
			s_Instance.m_ControlsInfoText.color = Color.clear;
			TweenColor.Begin(s_Instance.m_ControlsInfoText.gameObject, 0.5f, Color.white);
			return;
		}
		
		// After the check passes, weapons are equipped, the screen is hidden and game time is set
		// back to normal speed, so control passes to the level.
		CCharInventory.EquipOperatorPrimaryWeapons();
		Show(false);
		CCharFloatName.RefreshCam();
		CGUIIngameMenu.EnableBcg(false);
		CGUIHUD.EnableHUDButtons(true);
		
		CLevelInit.SetTimePlayerGotControls(Time.time);
		CGamepadControls.EnableControls(true, 0);
		// Hiding and then showing the walk range redraws it for whichever character is active.
		CCharWalkRange.Hide(CCharacterManager.GetActiveChar());
		CCharWalkRange.Show(CCharacterManager.GetActiveChar());
		CSaveGame.Save(false);
		Time.timeScale = 1.0f;
		
		// Sends an analytics design event marking that the level has started.
		GA.API.Design.NewEvent("GameFlow:Level:" + CTools.GetInternLevelName() + ":Started");
		
		CGUIEnemyButton.s_CanShowEnemyButtons = true;
		CGUIEnemyButton.RefreshVisibleEnemiesInfo();
	}
	
	public static void Show(bool show) {
		s_Instance.gameObject.SetActive(show);
		// The selection is cleared on both show and hide, so a stale index never points into a
		// refilled pool.
		s_Instance.m_SelItemIdx = -1;
		
		if (show) {
			CGamepadControls.EnableControls(false, 54);
			RefreshFilterLabel();
			s_Instance.m_PreviewImage.enabled = false;
			SetActiveChar(0);
			// AutoEquip runs after SetActiveChar(0) because it redraws views that read the active
			// character's inventory.
			AutoEquip();
			RefreshControlInfoText();
			FillPoolSlots();
			// Gives controller navigation a starting focus on the exit button.
			UICamera.selectedObject = s_Instance.m_ExitButton;
			CText.RefreshLabelTexts();
		}
		
		// Set last, so IsEquipScreenActive stays false while the screen is still being set up.
		s_Instance.m_IsActive = show;
	}
	
	/// <summary>
	/// Cycles through four fixed character indices; for example 3 wraps to 0, and SelectPrevChar
	/// wraps 0 to 3.
	/// </summary>
	public static void SelectNextChar() {
		s_Instance.m_ActiveCharIdx++;
		if (s_Instance.m_ActiveCharIdx > 3) {
			s_Instance.m_ActiveCharIdx = 0;
		}
		SetActiveChar(s_Instance.m_ActiveCharIdx);
	}
	
	public static void SelectPrevChar() {
		s_Instance.m_ActiveCharIdx--;
		if (s_Instance.m_ActiveCharIdx < 0) {
			s_Instance.m_ActiveCharIdx = 3;
		}
		SetActiveChar(s_Instance.m_ActiveCharIdx);
	}
	
	/// <summary>
	/// Loads the character's inventory and sleep state, then redraws every view that depends on
	/// them; the order matters because FillPoolSlots reads m_CurrCharUnavailable.
	/// </summary>
	private static void SetActiveChar(int idx) {
		s_Instance.m_ActiveCharIdx = idx;
		s_Instance.m_ActiveCharInv = CCharacterManager.GetCharForIdx(idx).GetInventoryComponent();
		s_Instance.m_CurrCharUnavailable = CCharacterManager.GetCharForIdx(idx).StartsInSleepMode();
		s_Instance.m_ActiveCharFace.spriteName = CCharacterManager.GetPortraitBitmapNameForIdx(idx);
		
		// A sleeping character's portrait and name are drawn at 0.55 alpha to show it cannot be
		// equipped.
		if (s_Instance.m_CurrCharUnavailable) {
			s_Instance.m_ActiveCharFace.color = new Color(1f, 1f, 1f, 0.55f);
			s_Instance.m_ActiveCharName.color = new Color(0f, 0f, 0f, 0.55f);
		} else {
			s_Instance.m_ActiveCharFace.color = Color.white;
			s_Instance.m_ActiveCharName.color = Color.black;
		}
		
		s_Instance.m_ActiveCharName.text = CCharacterManager.GetSimpleNameForIdx(idx);
		RefreshActCharInvSlots();
		FillPoolSlots();
		RefreshSelItemTextWindow();
	}
	
	public static bool IsEquipScreenActive() {
		return s_Instance.m_IsActive;
	}
	
	/// <summary>
	/// Builds or replaces the 3D preview; the same path with a live model is kept as is, and an
	/// empty path destroys the model and clears the stored path.
	/// </summary>
	private void InitModelPreview(string itemPath) {
		m_PreviewImage.enabled = false;
		// The 2D preview sprite is hidden first so that only one kind of preview is visible.
		if (m_CurrPrevItemPath == itemPath && m_PreviewItemGO) {
			return;
		} else if (string.IsNullOrEmpty(itemPath)) {
			if (m_PreviewItemGO) Destroy(m_PreviewItemGO);
			m_PreviewItemGO = null; m_CurrPrevItemPath = string.Empty;
			return;
		} else {
			m_CurrPrevItemPath = itemPath;
		}
		
		// The current object is passed in, so the preview helper gets the chance to reuse or
		// replace it.
		m_PreviewItemGO = CItemPreview.PreviewModel(itemPath, m_PreviewItemGO);
		// Offset and scale come from the selected item and are set in PoolSlotItemSelected and
		// RefreshSelItemTextWindow before this runs.
		m_PreviewItemGO.transform.localPosition += Vector3.up * m_PreviewYDelta;
		m_PreviewItemGO.transform.localScale *= m_CurrPreviewModelScale;
		m_PreviewItemGO.layer = LayerMask.NameToLayer("GUI Cam");
		// Only the root and its direct children move to the GUI camera layer; iterating a
		// Transform does not reach deeper descendants.
		foreach (Transform t in m_PreviewItemGO.transform) {
			t.gameObject.layer = LayerMask.NameToLayer("GUI Cam");
		}
		if (m_PreviewXRot != -1) {
			m_PreviewItemGO.transform.localEulerAngles = new Vector3(
				m_PreviewXRot, 
				m_PreviewItemGO.transform.localRotation.y, 
				m_PreviewItemGO.transform.localRotation.z);
		}
	}
	
	private IEnumerator PreviewModelDelayed(string itemPath, float delay) {
		yield return new WaitForSeconds(delay);
		m_PreviewItemGO = CItemPreview.PreviewModel(itemPath, m_PreviewItemGO);
	}
	
	/// <summary>
	/// Rebuilds the visible window first, then draws each slot; an icon is dimmed to 0.3 alpha when
	/// the armory has none left or the character is asleep.
	/// </summary>
	public static void FillPoolSlots() {
		StoreItemsInShowPool();
		
		for (int i = 0; i < s_Instance.m_PoolItemSlots.Length; i++) {
			// Unassigned slot references in the inspector array are skipped.
			if (s_Instance.m_PoolItemSlots[i]) {
				UISprite icon = s_Instance.m_PoolItemSlots[i].transform.Find("Icon").gameObject.GetComponent<UISprite> ();
				UILabel name = s_Instance.m_PoolItemSlots[i].transform.Find("ItemName").gameObject.GetComponent<UILabel> ();
				UILabel count = s_Instance.m_PoolItemSlots[i].transform.Find("ItemCount").gameObject.GetComponent<UILabel> ();
				int availCount = CArmory.GetAvailableItemCount(s_Instance.m_ShownPoolItems[i]);
				
				if (s_Instance.m_ShownPoolItems[i] && icon) {
					name.enabled = true;
					name.text = CText.GetText(s_Instance.m_ShownPoolItems[i].m_ItemName);
					icon.enabled = true;
					icon.spriteName = s_Instance.m_ShownPoolItems[i].m_ItemBitmapName;
					if (availCount < 1 || s_Instance.m_CurrCharUnavailable) {
						icon.color = new Color(1f, 1f, 1f, 0.3f);
					} else {
						icon.color = Color.white;
					}
					name.color = Color.black;
					count.enabled = true;
					count.text = availCount.ToString();
					icon.MakePixelPerfect();
					// The icon is positioned again after MakePixelPerfect, which can change its
					// size.
					icon.transform.localPosition = new Vector3(0, 10f, -5.1f);
				} else {
					icon.enabled = false;
					name.enabled = false;
					count.enabled = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Scans up to 50 armory positions from the scroll offset and keeps only items flagged to show
	/// on this screen; for example, with offset 2 and the item at position 4 hidden, the slots get
	/// items 2, 3, 5, 6 and onward.
	/// </summary>
	public static void StoreItemsInShowPool() {
		for (int i = 0; i < s_Instance.m_ShownPoolItems.Length; i++) {
			s_Instance.m_ShownPoolItems[i] = null;
		}
		
		// Filling stops when every slot has an item or after 50 positions, whichever comes first.
		for (int i = 0, j = 0; j < 50 && i < s_Instance.m_PoolItemSlots.Length; j++) {
			CInvItemDef item = CArmory.GetArmoryItem(j + s_Instance.m_FirstPoolItemShownIdx, s_Instance.m_CurrFilterValue, true);
			if (item && item.m_ShowsInEquipScreen) {
				s_Instance.m_ShownPoolItems[i] = item;
				i++;
			}
		}
		
		RefreshPrevNextButtons();
	}
	
	private static void RefreshPrevNextButtons() {
		// On platforms other than those listed, mouse-over triggers on both arrow buttons are
		// turned off, so they react only to clicks.
		if (Application.platform != RuntimePlatform.Android &&
			Application.platform != RuntimePlatform.IPhonePlayer &&
			Application.platform != RuntimePlatform.MetroPlayerARM &&
			Application.platform != RuntimePlatform.MetroPlayerX64 &&
			Application.platform != RuntimePlatform.MetroPlayerX86 ) {
			
			UIButtonMessage[] buttonMsgs = s_Instance.m_ArrowMoveLeft.transform.parent.gameObject.GetComponents<UIButtonMessage> ();
			foreach (UIButtonMessage um in buttonMsgs) {
				if (um.trigger == UIButtonMessage.Trigger.OnMouseOver) { 
					um.enabled = false;
				}
			}
			
			buttonMsgs = s_Instance.m_ArrowMoveRight.transform.parent.gameObject.GetComponents<UIButtonMessage> ();
			foreach (UIButtonMessage um in buttonMsgs) {
				if (um.trigger == UIButtonMessage.Trigger.OnMouseOver) { 
					um.enabled = false;
				}
			}
		}
		
		// The left arrow is dimmed at offset 0, and the right arrow is dimmed unless more items
		// lie past the six shown; for example, 8 items with offset 2 gives 8 > 8, which is false,
		// so it is dimmed.
		if (s_Instance.m_FirstPoolItemShownIdx == 0) {
			s_Instance.m_ArrowMoveLeft.color = new Color(0f, 0f, 0f, 0.25f);
		} else {
			s_Instance.m_ArrowMoveLeft.color = Color.black;
		}
		
		if (CArmory.GetArmoryItemCount(s_Instance.m_CurrFilterValue, true) > (s_Instance.m_FirstPoolItemShownIdx + 6)) {
			s_Instance.m_ArrowMoveRight.color = Color.black;
		} else {
			s_Instance.m_ArrowMoveRight.color = new Color(0f, 0f, 0f, 0.25f);
		}
	}
	
	/// <summary>
	/// Removes one unit from a given inventory slot, then redraws the views in the same order as
	/// the other inventory changes.
	/// </summary>
	public static void RemoveEquipItem(int slotIdx) {
		s_Instance.m_ActiveCharInv.RemoveItemFromInvSlot(slotIdx, 1);
		RefreshActCharInvSlots();
		RefreshSelItemTextWindow();
		FillPoolSlots();
	}
	
	/// <summary>
	/// Clears the selection and the equip hint; scrolling calls this because the selected index
	/// would otherwise point at whatever item slid into that slot.
	/// </summary>
	private static void DeselectPoolItem() {
		s_Instance.m_SelItemIdx = -1;
		s_Instance.m_EquipText.text = string.Empty;
		RefreshSelItemTextWindow();
	}
	
	/// <summary>
	/// Hover selection is acted on only for Android, iOS and the listed Metro targets; every other
	/// platform ignores it and selects only on click.
	/// </summary>
	private void PoolSlotItemSelectedMO(GameObject initedBy) {
		if (Application.platform != RuntimePlatform.Android &&
			Application.platform != RuntimePlatform.IPhonePlayer &&
			Application.platform != RuntimePlatform.MetroPlayerARM &&
			Application.platform != RuntimePlatform.MetroPlayerX64 &&
			Application.platform != RuntimePlatform.MetroPlayerX86 ) {
			return;
		} else {
			PoolSlotItemSelected(initedBy);
		}
	}
	
	private void PoolSlotItemSelectedClick(GameObject initedBy) {
		PoolSlotItemSelected(initedBy, true);
	}
	
	/// <summary>
	/// Maps the slot object's name to an index from 0 to 5; any other name, or an empty slot, is
	/// ignored.
	/// </summary>
	private void PoolSlotItemSelected(GameObject initedBy, bool equipIfAlreadySel = false) {
		int currSelItemIdx = s_Instance.m_SelItemIdx;
		int initedByIdx = -1;
		
		switch (initedBy.name) {
			case "PoolSlot1":	initedByIdx = 0; break;
			case "PoolSlot2":	initedByIdx = 1; break;
			case "PoolSlot3":	initedByIdx = 2; break;
			case "PoolSlot4":	initedByIdx = 3; break;
			case "PoolSlot5":	initedByIdx = 4; break;
			case "PoolSlot6":	initedByIdx = 5; break;
			default: return;
		}
		if (m_ShownPoolItems[initedByIdx] == null) return;
		
		// Clicking the already-selected slot equips it, while hovering over it again does nothing.
		if (currSelItemIdx == initedByIdx) {
			if(equipIfAlreadySel) EquipCurrentSelItem();
			return;
		}
		
		s_Instance.m_SelItemIdx = initedByIdx;
		// The preview settings are copied before the redraw because InitModelPreview reads them.
		m_CurrPreviewModelScale = m_ShownPoolItems[initedByIdx].m_PreviewModelScale;
		m_PreviewXRot = m_ShownPoolItems[initedByIdx].m_PreviewXRot;
		m_PreviewYDelta = m_ShownPoolItems[initedByIdx].m_PreviewYDelta;
		
		RefreshSelItemTextWindow();
	}
	
	/// <summary>
	/// Clears any 3D model and shows the item's bitmap at 3.5 times its pixel-perfect size instead.
	/// </summary>
	private static void ShowPreviewImage(){
		if (s_Instance.m_PreviewItemGO) {
			s_Instance.InitModelPreview(string.Empty);
		}
		
		s_Instance.m_PreviewImage.enabled = true;
		if (s_Instance.m_SelItemIdx >= 0) {
			s_Instance.m_PreviewImage.enabled = true;
			s_Instance.m_PreviewImage.spriteName = s_Instance.m_ShownPoolItems[s_Instance.m_SelItemIdx].m_ItemBitmapName;
			s_Instance.m_PreviewImage.MakePixelPerfect();
			s_Instance.m_PreviewImage.transform.localScale *= 3.5f;
		}
	}
	
	/// <summary>
	/// Fills the name, description, counts and preview for the selected item, or clears them all
	/// when nothing valid is selected, and then builds the equip/remove hint.
	/// </summary>
	public static void RefreshSelItemTextWindow() {
		int currSelItemIdx = s_Instance.m_SelItemIdx;
		
		if (currSelItemIdx >= 0 && s_Instance.m_ShownPoolItems[currSelItemIdx]) {
			s_Instance.m_SelItemName.text = CText.GetText(s_Instance.m_ShownPoolItems[currSelItemIdx].m_ItemName);
			s_Instance.m_SelItemDesc.text = CText.GetText(s_Instance.m_ShownPoolItems[currSelItemIdx].m_ItemDescription);
			
			// Weapon descriptions also get the specifications of their weapon type.
			if (s_Instance.m_ShownPoolItems[currSelItemIdx].m_ItemType == EInvItemType.WEAPONS) {
				s_Instance.m_SelItemDesc.text += "\n\n" + CWeaponData.GetWeaponTypeSpecsDescription(
					CWeaponList.GetWeaponTypeForListEntry(s_Instance.m_ShownPoolItems[currSelItemIdx].m_WeaponListEntry));
			}
			
			// The bracketed prefix is NGUI color markup, and [-] closes it, so only the label text
			// is colored.
			s_Instance.m_SelItemDesc.text += "\n\n" + "[DEAE62]" + CText.GetText("EQUIP_MAX_ALLOWED_COUNT_IN_INV") + "[-] " + 
				s_Instance.m_ShownPoolItems[currSelItemIdx].GetMaxInvCount();
			s_Instance.m_SelItemCount.text = CText.GetText("EQUIP_SCREEN_ITEM_COUNT_ARMORY") + " " + 
				CArmory.GetAvailableItemCount(s_Instance.m_ShownPoolItems[currSelItemIdx]);
			// The equipped line shows the armory's blocked count, meaning the units already taken
			// out into inventories.
			s_Instance.m_SelItemCountEquipped.text = CText.GetText("EQUIP_SCREEN_ITEM_COUNT_EQUIPPED") + " " + 
				CArmory.GetBlockedItemCount(s_Instance.m_ShownPoolItems[currSelItemIdx]);
			
			string prevModel = s_Instance.m_ShownPoolItems[currSelItemIdx].m_PreviewModelPath;
			s_Instance.m_CurrPreviewModelScale = s_Instance.m_ShownPoolItems[currSelItemIdx].m_PreviewModelScale;
			
			// An item with a model path gets a 3D preview; otherwise it falls back to its 2D
			// bitmap.
			if (!string.IsNullOrEmpty(prevModel)) {
				s_Instance.InitModelPreview(prevModel);
			} else {
				ShowPreviewImage();
			}
		} else {
			s_Instance.InitModelPreview(string.Empty);
			s_Instance.m_PreviewImage.enabled = false;
			s_Instance.m_SelItemName.text = string.Empty;
			s_Instance.m_SelItemDesc.text = string.Empty;
			s_Instance.m_SelItemCount.text = string.Empty;
			s_Instance.m_SelItemCountEquipped.text = string.Empty;
		}
		
		string eqEqText = string.Empty;
		// The equip hint needs at least one unit left in the armory, and the remove hint needs at
		// least one unit held by the active character; when both apply they are joined by a
		// newline.
		if (CanBeCurrSelItemEquipped()) {
			eqEqText += CText.GetText("EQUIP_SCREEN_EQUIP_HINT");
		}
		
		if (CanBeCurrSelItemRemoved()) {
			if (!string.IsNullOrEmpty(eqEqText)) { eqEqText += "\n"; }
			eqEqText += CText.GetText("EQUIP_SCREEN_REMOVE_HINT");
		}
		
		s_Instance.m_EquipText.text = eqEqText;
	}
	
	/// <summary>
	/// Equips one unit of the selection into the item's forced slot; nothing happens with no
	/// selection, a sleeping character, a character already at the item's maximum, or an empty
	/// armory stock.
	/// </summary>
	public static void EquipCurrentSelItem() {
		if (s_Instance.m_SelItemIdx == -1) { return; }
		if (s_Instance.m_CurrCharUnavailable) { return; }
		
		CInvItemDef selItem = s_Instance.m_ShownPoolItems[s_Instance.m_SelItemIdx];
		if (selItem.GetMaxInvCount() == s_Instance.m_ActiveCharInv.GetItemCount(selItem)) { return; }
		
		int availCount = CArmory.GetAvailableItemCount(selItem);
		if (availCount < 1 ) { return; }
		s_Instance.m_ActiveCharInv.StoreItem(selItem, 1, selItem.m_InvForcedSlot, false);
		
		RefreshActCharInvSlots();
		RefreshSelItemTextWindow();
		FillPoolSlots();
	}
	
	private static bool CanBeCurrSelItemRemoved() {
		if (s_Instance.m_SelItemIdx == -1) { return false; }
		return (s_Instance.m_ActiveCharInv.GetItemCount(s_Instance.m_ShownPoolItems[s_Instance.m_SelItemIdx]) > 0);
	}
	
	private static bool CanBeCurrSelItemEquipped() {
		if (s_Instance.m_SelItemIdx == -1) { return false; }
		return (CArmory.GetAvailableItemCount(s_Instance.m_ShownPoolItems[s_Instance.m_SelItemIdx]) > 0);
	}
	
	/// <summary>
	/// Removes one unit of the selected item from the active character; the call does not check how
	/// many the character holds.
	/// </summary>
	public static void RemoveCurrentSelItem() {
		if (s_Instance.m_SelItemIdx == -1) { return; }
		
		s_Instance.m_ActiveCharInv.RemoveItem(s_Instance.m_ShownPoolItems[s_Instance.m_SelItemIdx], 1, false);
		
		RefreshActCharInvSlots();
		RefreshSelItemTextWindow();
		FillPoolSlots();
	}
	
	/// <summary>
	/// Scrolls back by one item and deselects first; at offset 0 it does nothing.
	/// </summary>
	public static void ShowPrevPoolItem() {
		if (s_Instance.m_FirstPoolItemShownIdx == 0) { return; }
		DeselectPoolItem();
		s_Instance.m_FirstPoolItemShownIdx--;
		if (s_Instance.m_FirstPoolItemShownIdx < 0) {
			s_Instance.m_FirstPoolItemShownIdx = 0;
		}
		FillPoolSlots();
	}
	
	/// <summary>
	/// Scrolling forward stops once the item count is below the offset plus six; for example, 8
	/// items at offset 3 gives 8 &lt; 9, so it stops.
	/// </summary>
	public static void ShowNextPoolItem() {
		if (CArmory.GetArmoryItemCount(s_Instance.m_CurrFilterValue, true) < (s_Instance.m_FirstPoolItemShownIdx + 6)) {
			return;
		}
		DeselectPoolItem();
		s_Instance.m_FirstPoolItemShownIdx++;
		FillPoolSlots();
	}
	
	/// <summary>
	/// Focus moves to the edge slot after scrolling, so a gamepad user stays on the side they
	/// scrolled toward.
	/// </summary>
	private void GamepadScrollRight () {
		if (!CGamepadControls.IsGamepadConnected()) { return; }
		ShowNextPoolItem();
		UICamera.selectedObject = transform.Find("2D Camera/Panel/AnchorBottom/Panel/PoolSlot6").gameObject;
	}
	
	private void GamepadScrollLeft () {
		if (!CGamepadControls.IsGamepadConnected()) { return; }
		ShowPrevPoolItem();
		UICamera.selectedObject = transform.Find("2D Camera/Panel/AnchorBottom/Panel/PoolSlot1").gameObject;
	}

	/// <summary>
	/// Redraws all five inventory slots; a slot that is unused or holds zero items is drawn empty.
	/// </summary>
	private static void RefreshActCharInvSlots() {
		int countNotEmptySlots = 0;
		
		for (int i = 0; i < 5; i++) {
			InventorySlotContent itemInSlot = s_Instance.m_ActiveCharInv.GetSlotContent(i);
			
			if (itemInSlot.isUsed && itemInSlot.itemCount > 0) {
				RefreshActCharInvSlots(i, itemInSlot.itemType, itemInSlot.itemCount);
				countNotEmptySlots++;
			} else {
				RefreshActCharInvSlots(i, null, 0);
			}
		}
		
		RefreshControlInfoText();
	}
	
	/// <summary>
	/// The count label is filled only for stacks larger than one, so a single item shows no number.
	/// </summary>
	private static void RefreshActCharInvSlots(int idx, CInvItemDef item, int count) {
		UISprite icon = s_Instance.m_ActiveCharInvSlots[idx].transform.Find("Icon").gameObject.GetComponent<UISprite> ();
		UILabel name = s_Instance.m_ActiveCharInvSlots[idx].transform.Find("ItemName").gameObject.GetComponent<UILabel> ();
		UILabel cnt = s_Instance.m_ActiveCharInvSlots[idx].transform.Find("ItemCount").gameObject.GetComponent<UILabel> ();
		
		cnt.text = string.Empty;
		
		if (item == null) {
			icon.spriteName = "empty_tile";
			name.text = string.Empty;
			cnt.text = string.Empty;
		} else {
			icon.spriteName = item.m_ItemBitmapName;
			icon.MakePixelPerfect();
			icon.transform.localPosition = new Vector3(0, 10f, -0.1f);
			name.text = CText.GetText(item.m_ItemName);
			if (count > 1) {
				cnt.text = string.Empty + count;
			}
		}
	}
	
	/// <summary>
	/// Shows the warning with a red label and a dark backdrop, then fades both to clear over three
	/// seconds.
	/// </summary>
	private static void ShowWarning(string text) {
		s_Instance.m_WarningPanel.SetActive(true);
		s_Instance.m_WarningLabel.text = text;
		s_Instance.m_WarningPanel.transform.Find("WarningBcg").gameObject.GetComponent<UISprite> ().color = new Color(0f, 0f,0f, 0.4f);
		s_Instance.m_WarningLabel.color = Color.red;
		TweenColor.Begin(s_Instance.m_WarningPanel, 3f, Color.clear);
		TweenColor.Begin(s_Instance.m_WarningLabel.gameObject, 3f, Color.clear);
	}
	
	/// <summary>
	/// The three main panels are looked up by scene path on first use, then hidden together with
	/// the 3D preview while the armory panel is open.
	/// </summary>
	private void ShowArmory() {
		if (!m_AnchorBottom) {
			m_AnchorBottom = GameObject.Find("_GUIEquip/2D Camera/Panel/Panel1");
			m_AnchorTop = GameObject.Find("_GUIEquip/2D Camera/Panel/Panel2");
			m_AnchorCenter = GameObject.Find("_GUIEquip/2D Camera/Panel/Panel3");
		}
		
		m_AnchorBottom.SetActive(false);
		m_AnchorCenter.SetActive(false);
		m_AnchorTop.SetActive(false);
		if (m_PreviewItemGO) { m_PreviewItemGO.SetActive(false); }
		
		m_ArmoryPanel.SetActive(true);
		CText.RefreshLabelTexts();
		CGUIArmory.armoryActive = true;
		StartCoroutine(FocusArmory());
	}
	
	/// <summary>
	/// Waits one frame before focusing the armory's exit button and switching NGUI to the
	/// controller scheme.
	/// </summary>
	private IEnumerator FocusArmory() {
		UICamera.selectedObject = null;
		yield return 0;
		
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		UICamera.selectedObject = GameObject.Find("_GUIEquip/2D Camera/AnchorTop/PanelArmory/BottomPart/ButtonExit");
	}
	
	/// <summary>
	/// Clears the armory's own preview, restores the main panels and preview, then redraws
	/// everything so the counts match the armory's current state.
	/// </summary>
	private void ExitArmory() {
		m_ArmoryPanel.GetComponent<CGUIArmory>().InitModelPreview(string.Empty);
		
		m_AnchorBottom.SetActive(true);
		m_AnchorCenter.SetActive(true);
		m_AnchorTop.SetActive(true);
		if (m_PreviewItemGO) { m_PreviewItemGO.SetActive(true); }
		
		m_ArmoryPanel.SetActive(false);
		RefreshActCharInvSlots();
		RefreshSelItemTextWindow();
		FillPoolSlots();
		UICamera.selectedObject = s_Instance.m_ExitButton;
		CGUIArmory.armoryActive = false;
	}
	
	/// <summary>
	/// Returns everything the active character holds to the armory, then redraws.
	/// </summary>
	public static void Reset() {
		s_Instance.m_ActiveCharInv.EmptyInvToArmory();
		RefreshActCharInvSlots();
		RefreshSelItemTextWindow();
		FillPoolSlots();
	}
	
	/// <summary>
	/// Switching filters clears the selection and resets the scroll offset before refilling,
	/// because old indices do not carry over to a new filtered list.
	/// </summary>
	private void ChangeFilter() {
		s_Instance.m_CurrFilterValue = CGUIItemFilter.ChangeFilter(s_Instance.m_CurrFilterValue);
		s_Instance.m_SelItemIdx = -1;
		RefreshSelItemTextWindow();
		RefreshFilterLabel();
		s_Instance.m_FirstPoolItemShownIdx = 0;
		FillPoolSlots();
	}
	
	private static void RefreshFilterLabel() {
		CGUIItemFilter.RefreshFilterLabel(s_Instance.m_CurrFilterValue, s_Instance.m_FilterButton);
	}
	
	/// <summary>
	/// Always shows the character-switch help; it adds a missing-weapon line and a level-specific
	/// hint only when their conditions hold.
	/// </summary>
	private static void RefreshControlInfoText() {
		string infoText = string.Empty;
		
		infoText += CText.GetText("EQUIP_SCREEN_SWITCH_CHARS");
		
		if (!CCharInventory.AllOperatorsHavePrimWeapons()) {
			infoText += "\n" + CText.GetText("EQUIP_SCREEN_MISSING_WEAPON");
		}
		
		if (UnityEngine.Application.loadedLevelName.Contains("Scene_1_5") && CLevelUnlocking.GetCampaignUnlockState(2)) {
			infoText += "\n\n" + CText.GetText ("HINT_NO_SILENCERS");
		}
		
		s_Instance.m_ControlsInfoText.text = infoText;
	}
	
	public static Texture GetSpeculareReplaceTxtr() {
		return s_Instance.m_SpeculareReplaceTxtr;
	}
	
	/// <summary>
	/// Hands out medkits and grenades by skill ranking first, then a weapon to each of the four
	/// characters, and redraws once at the end.
	/// </summary>
	public static void AutoEquip () {
		AutoEquipAvailItemBasedOnSkill ("Medkit", CCharSkills.ECharSkills.MEDICAL);
		AutoEquipAvailItemBasedOnSkill ("FragGrenade", CCharSkills.ECharSkills.GRENADE);
		for (int i = 0; i < 4; i++) {
			AutoEquipWeapon (i);
		}
		
		RefreshActCharInvSlots ();
		RefreshSelItemTextWindow ();
		FillPoolSlots ();
	}
	
	/// <summary>
	/// A sleeping character is skipped; the others get a default weapon name for their index, which
	/// is overridden by the last weapon remembered for that character and player.
	/// </summary>
	private static void AutoEquipWeapon (int charIdx) {
		CCharacter c = CCharacterManager.GetCharForIdx (charIdx);
		if (c.GetCharState() == ECharStates.SLEEPING) {
			// Don't assign weapon to sleeping chars; also don't take its weapon
			return;
		}
		
		string wpn2Equip = string.Empty;
		if (charIdx == 0) {
			wpn2Equip = "Weap M4A1";
		} else if (charIdx == 1) {
			wpn2Equip = "Weap M4A1";
		} else if (charIdx == 2) {
			wpn2Equip = "Weap M110";
		} else {
			wpn2Equip = "Weap M249";
		}
		
		string wpn2EquipFromMem = CTools.RestoreString("LastWpnEquippedByPlr_" +
			CCharacterManager.GetNameForIdx(charIdx), string.Empty, CPlayerID.GetPlayerName());
		
		if (!string.IsNullOrEmpty (wpn2EquipFromMem)) {
			wpn2Equip = wpn2EquipFromMem;
		}
		
		// When the preferred weapon is out of stock, the fallbacks are tried in a fixed order, and
		// the first one in stock goes into slot 0; if none are in stock, nothing is equipped.
		if (CArmory.GetAvailableItemCount (CArmory.GetItemForName (wpn2Equip)) > 0) {
			CCharacterManager.GetCharForIdx (charIdx).GetInventoryComponent ().StoreItem (wpn2Equip, 1, 0, false);
		} else if (CArmory.GetAvailableItemCount (CArmory.GetItemForName ("Weap M4A1")) > 0) {
			CCharacterManager.GetCharForIdx (charIdx).GetInventoryComponent ().StoreItem ("Weap M4A1", 1, 0, false);
		} else if (CArmory.GetAvailableItemCount (CArmory.GetItemForName ("Weap M110")) > 0) {
			CCharacterManager.GetCharForIdx (charIdx).GetInventoryComponent ().StoreItem ("Weap M110", 1, 0, false);
		} else if (CArmory.GetAvailableItemCount (CArmory.GetItemForName ("Weap M249")) > 0) {
			CCharacterManager.GetCharForIdx (charIdx).GetInventoryComponent ().StoreItem ("Weap M249", 1, 0, false);
		} else if (CArmory.GetAvailableItemCount (CArmory.GetItemForName ("Weap M1014")) > 0) {
			CCharacterManager.GetCharForIdx (charIdx).GetInventoryComponent ().StoreItem ("Weap M1014", 1, 0, false);
		}
	}
	
	/// <summary>
	/// Gives one unit to each character in skill order until the armory stock is used up; for
	/// example, with ranking [2, -1, 0, 3] and two units available, characters 2 and 0 each get
	/// one.
	/// </summary>
	private static void AutoEquipAvailItemBasedOnSkill (string itemIntName, CCharSkills.ECharSkills skill) {
		int[] charSortIdxs = CCharSkills.GetSortedList(skill);
		CInvItemDef item = CArmory.GetItemForName(itemIntName);
		int availItemCount = CArmory.GetAvailableItemCount(item);
		for (int i = 0, equippedItemCount = 0; i < 4 && equippedItemCount < availItemCount; i++) {
			if (charSortIdxs[i] > -1) { // Using this char, not set to "sleeping"
				CCharacterManager.GetCharForIdx(charSortIdxs[i]).GetInventoryComponent().StoreItem(
					itemIntName, 1, -1, false);
				equippedItemCount++;
			}
		}
	}
}
