/*
 * Runs an equipment shop screen with a list of up to twelve item definitions, six inventory slots
 * for each of four operators, and a TP budget that starts at 200. Clicking a list entry once
 * selects it and highlights the slot it would go into. Clicking the same entry again buys one more
 * copy, deducting its cost and filling that slot through AdjustCount. Slots hold indexes into
 * m_AvailableItems, or -1 when empty, with a parallel count array. Every static method works on
 * the single instance stored in Awake, and state changes end with the Refresh methods redrawing
 * the list and slots.
 */
using UnityEngine;

public class CGUIEquip: MonoBehaviour
{
	private const int c_MaxItemsInList=12;
	
	public UISprite[] m_EquippedItemImages = new UISprite[6];
	public UISprite[] m_EquippedItemBcg = new UISprite[6];
	public UISprite[] m_EquippedItemMinusIcon = new UISprite[6];
	public UILabel[] m_EquippedItemCountLabels = new UILabel[6];
	
	public UISprite[] m_ListItemImages = new UISprite[c_MaxItemsInList];
	public UILabel[] m_ListItemNameLabels = new UILabel[c_MaxItemsInList];
	public UILabel[] m_ListItemCostLabels = new UILabel[c_MaxItemsInList];
	public UISprite[] m_ListItemBcgImages = new UISprite[c_MaxItemsInList];
	
	public UILabel m_InfoLabel;
	public UILabel m_SelectedItemNamelabel;
	public UILabel m_SelectedItemDescLabel;
	public UISlicedSprite m_SelectedItemDescBcg;
	public UILabel m_SelectedItemCostLabel;
	
	public UILabel m_ActiveCharName;
	public UISprite m_ActiveCharFace;
	public UISprite m_GetTPButtonBcg;
	public UISprite m_PlusIcon;
	private Color m_GetTPInitColor;
	
	/// <summary>
	/// Stays -1 until the player clicks a list entry; a second click on the already selected entry
	/// is what buys.
	/// </summary>
	private int m_SelectedItemIdx=-1;
	
	private int m_TPInitAvailable=200;
	private int m_TPAvailable;
	/// <summary>
	/// TP bought since the screen was last opened; refunds lower it, and Toggle passes it to
	/// CCredits when the screen closes.
	/// </summary>
	private int m_TPSpent;
	public CInvItemDef[] m_AvailableItems = new CInvItemDef[c_MaxItemsInList];
	
	private Color m_CharButtonColor=new Color(1.0f, 1.0f, 1.0f, 0.25f);
	private Color m_CharButtonColorActive=Color.white;
	private Color m_ActiveItemBcgColor=new Color(1.0f, 1.0f, 0.55f, 1.0f);
	private Color m_ActiveItemTooExpColor=new Color(1.0f, 0.5f, 0.5f, 0.5f);
	public UISprite[] m_CharButtonsBcg = new UISprite[4];
	/// <summary>
	/// Entry 0 is the operator being edited; entries 1 to 4 map a one-based character button to an
	/// operator index, so SelectChar(3) copies 2 into entry 0.
	/// </summary>
	private int[] m_Operators = {0, 0, 1, 2, 3};
	private string[] m_OperatorNames = {"dummy1", "dummy2", "dummy3", "dummy4"};
	private string[] m_OperatorFaceNames = {"Marco", "Ian", "Derek", "Stanley"};
	public UILabel[] m_OperatorNameLabels = new UILabel[4];
	
	/// <summary>
	/// Per operator and slot, the m_AvailableItems index of the equipped item, or -1 for an empty
	/// slot; the count array beside it holds how many copies are carried.
	/// </summary>
	private int[,] m_CharInventories=new int[4, 6];
	private int[,] m_CharInventoriesCount=new int[4, 6];
	
	/// <summary>
	/// Slot drawn in yellow by RefreshEquippedItems; it is -1 when no slot was free.
	/// </summary>
	private int m_ActiveInvSlotIdx;
	
	private static CGUIEquip s_Instance=null;
	
	public CGUIEquip()
	{
	}
	
	public static void ResetStaticVars()
	{
		s_Instance=null;
	}
	
	private void Awake()
	{
		s_Instance=this;
		
		// Hiding at once keeps the screen closed until Toggle(true); m_TPSpent is still 0 here, so
		// credits are not touched.
		Toggle(false);
	}
	
	// Use this for initialization
	private void Start()
	{
		SetInitInvState();
		RefreshItemList();
		
		// Stored so ToggleBuyTPEffect(false) can put the button back after its color tween is
		// stopped.
		m_GetTPInitColor=s_Instance.m_GetTPButtonBcg.color;
	
		m_CharButtonsBcg[0].color=m_CharButtonColorActive;
		
		CText.RefreshLabelTexts();
		
		RefreshEquippedItems();
		
		// Placeholder names are replaced with localized texts.
		m_OperatorNames[0]=CText.GetText("OPERATOR_NAME_MARCO");
		m_OperatorNames[1]=CText.GetText("OPERATOR_NAME_IAN");;
		m_OperatorNames[2]=CText.GetText("OPERATOR_NAME_DEREK");;
		m_OperatorNames[3]=CText.GetText("OPERATOR_NAME_STAN");;
	}
	
	private void SetInitInvState()
	{
		// Gives every operator the two starter items in slots 0 and 1 with a count of 1; slots 2
		// to 5 are not cleared here, which Reset does before calling this.
		for(int op_idx=0;op_idx<4;++op_idx)
		{
			// helmet
			m_CharInventories[op_idx, 0]=0;
			m_CharInventoriesCount[op_idx, 0]=1;
			
			// walther
			m_CharInventories[op_idx, 1]=1;
			m_CharInventoriesCount[op_idx, 1]=1;
		}
		
		m_EquippedItemMinusIcon[0].enabled=true;
		m_EquippedItemMinusIcon[1].enabled=true;
		
		// The next purchase goes to the first slot after the starter items.
		s_Instance.m_ActiveInvSlotIdx=2;
		
		m_TPAvailable=m_TPInitAvailable;
	}
	
	public static void Toggle(bool enable)
	{
		s_Instance.gameObject.SetActive(enable);
		
		// restore credits to old state if player didn't purchase anyting
		if(!enable && s_Instance.m_TPSpent!=0)
		{
			// Negated, so 30 TP spent passes -30 to CCredits.Add.
			CCredits.Add(-(s_Instance.m_TPSpent));
		}
		// Zeroed so that a later close does not pass the same amount again.
		s_Instance.m_TPSpent=0;
		
		if(enable)
		{
			Reset();
		}
	}
	
	public static void RefreshItemList()
	{
		for(int i=0;i<c_MaxItemsInList;++i)
		{
			SetListItem(i, s_Instance.m_AvailableItems[i]);
		}
		
		if(s_Instance.m_SelectedItemIdx!=-1)
		{
			s_Instance.m_SelectedItemNamelabel.text=s_Instance.m_AvailableItems[s_Instance.m_SelectedItemIdx].m_ItemName;
			s_Instance.m_SelectedItemDescLabel.text=s_Instance.m_AvailableItems[s_Instance.m_SelectedItemIdx].m_ItemDescription;
		
			// Flashes the get-TP button when the selected item costs more than what is left, e.g.
			// 40 TP left for a 50 TP item.
			if(s_Instance.m_TPAvailable<s_Instance.m_AvailableItems[s_Instance.m_SelectedItemIdx].m_ItemCreditsCost)
			{
				ToggleBuyTPEffect(true);
			}
			else
			{
				ToggleBuyTPEffect(false);
			}
		}
	}
	
	/// <summary>
	/// A null item hides the whole row, which is the parent of the name label. An item the player
	/// can't afford gets a red cost and a tinted icon. The cost label is written only for a
	/// positive cost.
	/// </summary>
	public static void SetListItem(int item_idx, CInvItemDef item)
	{
		if(item!=null)
		{
			s_Instance.m_ListItemNameLabels[item_idx].text=item.m_ItemName;
			if(item.m_ItemCreditsCost>0)
			{
				s_Instance.m_ListItemCostLabels[item_idx].text=""+item.m_ItemCreditsCost+" TP";
			}
			// RefreshEquippedItems copies this sprite name onto slot images, so the list must be
			// filled before slots are drawn.
			s_Instance.m_ListItemImages[item_idx].spriteName=item.m_ItemActiveBitmapName;
		
			if(s_Instance.m_TPAvailable<item.m_ItemCreditsCost)
			{
				s_Instance.m_ListItemCostLabels[item_idx].color=Color.red;
				s_Instance.m_ListItemImages[item_idx].color=s_Instance.m_ActiveItemTooExpColor;
			}
			else
			{
				s_Instance.m_ListItemImages[item_idx].color=Color.white;
				s_Instance.m_ListItemCostLabels[item_idx].color=Color.yellow;
			}
		}
		else
		{
			s_Instance.m_ListItemNameLabels[item_idx].gameObject.transform.parent.gameObject.SetActive(false);
		}
		
		// set bcg
		if(s_Instance.m_SelectedItemIdx==item_idx)
		{
			s_Instance.m_ListItemBcgImages[item_idx].color=s_Instance.m_ActiveItemBcgColor;
		}
		else
		{
			s_Instance.m_ListItemBcgImages[item_idx].color=Color.white;
		}
		
		// turn off shadow
		s_Instance.m_ListItemImages[item_idx].gameObject.transform.localScale=new Vector3(111, 111, 1);
	}
    	
	public static void SelectItem(int item_idx)
	{
		bool show_plus_icon=true;
		
		ShowInfo("", Color.clear);
			
		// Taken from the previous selection; it is used only in the buy branch, where that
		// selection equals item_idx.
		int already_equipped_idx=GetEquippedItemIdx(s_Instance.m_SelectedItemIdx);
		int free_slot_idx=GetFreeInvSlot();
			
		// if item is already in inventory ...
		if(s_Instance.m_SelectedItemIdx==item_idx)
		{
			// ... then add another on x cost
			if(s_Instance.m_TPAvailable<s_Instance.m_AvailableItems[s_Instance.m_SelectedItemIdx].m_ItemCreditsCost)
			{
				return;
			}
		
			// equip and deduct TP
			if(already_equipped_idx!=-1)
			{
				// Slot already at the item's maximum: nothing is bought and TP stays unchanged.
				if(s_Instance.m_CharInventoriesCount[s_Instance.m_Operators[0], already_equipped_idx]==s_Instance.m_AvailableItems[s_Instance.m_SelectedItemIdx].m_MaxCountInInv)
				{
					return;
				}

				// already equipped, so just add one to count
				AdjustCount(already_equipped_idx, 1);
				s_Instance.m_ActiveInvSlotIdx=already_equipped_idx;
			}
			else if(free_slot_idx!=-1)
			{
				// equip
				AdjustCount(free_slot_idx, 1);
				s_Instance.m_ActiveInvSlotIdx=free_slot_idx;
			}
			else
			{
				return;
			}

			// TP is charged only after a slot was filled, since every earlier return leaves it
			// alone. Example: 200 TP and a 50 TP item give 50 spent and 150 available.
			s_Instance.m_TPSpent+=s_Instance.m_AvailableItems[s_Instance.m_SelectedItemIdx].m_ItemCreditsCost;
			s_Instance.m_TPAvailable-=s_Instance.m_AvailableItems[s_Instance.m_SelectedItemIdx].m_ItemCreditsCost;

			if(s_Instance.m_AvailableItems[s_Instance.m_SelectedItemIdx].m_MaxCountInInv==1)
			{
				show_plus_icon=false;
			}
		}
		else
		{
			// ... else select this item (and find if it's already equipped)
			if(GetEquippedItemIdx(item_idx)!=-1)
			{
				s_Instance.m_ActiveInvSlotIdx=GetEquippedItemIdx(item_idx);
	
				if(s_Instance.m_AvailableItems[item_idx].m_MaxCountInInv==1)
				{
					show_plus_icon=false;
				}
			}
			else
			{
				// Is -1 when all six slots are full, so no slot is highlighted.
				s_Instance.m_ActiveInvSlotIdx=free_slot_idx;
			}
		}
		
		// turn off plus icon if possible
		if(!show_plus_icon)
		{
			s_Instance.m_PlusIcon.enabled=false;
		}
		else 
		{
			s_Instance.m_PlusIcon.enabled=true;
			// The plus icon moves under the clicked row to show that clicking it again adds a
			// copy.
			s_Instance.m_PlusIcon.transform.parent=s_Instance.m_ListItemImages[item_idx].gameObject.transform.parent;
			s_Instance.m_PlusIcon.transform.localPosition=new Vector3(-42, -28, 0);
			s_Instance.m_PlusIcon.transform.localScale=new Vector3(33, 33, 0);
		}
		
		
		// Stored last so the checks above compare against the previous selection.
		s_Instance.m_SelectedItemIdx=item_idx;
		
		RefreshEquippedItems();
		RefreshItemList();
		CText.RefreshLabelTexts();
	}
	
	// remove one item, or on 0 count, remove item
	public static void ClickedEquipButton(int item_idx)
	{
		// nothing to remove in an empty slot
		if(s_Instance.m_CharInventories[s_Instance.m_Operators[0], item_idx]==-1)
		{
			return;
		}
		
		// item_idx is a slot here, and the refund uses the item in it. Example: a slot with 3
		// copies of a 20 TP item and 140 TP left becomes 2 copies and 160 TP.
		s_Instance.m_TPAvailable+=s_Instance.m_AvailableItems[s_Instance.m_CharInventories[s_Instance.m_Operators[0], item_idx]].m_ItemCreditsCost;
		s_Instance.m_TPSpent-=s_Instance.m_AvailableItems[s_Instance.m_CharInventories[s_Instance.m_Operators[0], item_idx]].m_ItemCreditsCost;
		
		AdjustCount(item_idx, -1);
		
		// With nothing selected, the highlight moves to the first empty slot, which may be the one
		// just emptied.
		if(s_Instance.m_SelectedItemIdx==-1)
		{
			s_Instance.m_ActiveInvSlotIdx=GetFreeInvSlot();
		}
		
		RefreshEquippedItems();
		RefreshItemList();
		CText.RefreshLabelTexts();
	}
	
	public static void RefreshEquippedItems()
	{
		// character paper doll
		for(int i=0;i<6;++i)
		{
			// item pic
			if(s_Instance.m_CharInventories[s_Instance.m_Operators[0], i]!=-1)
			{
				// The sprite comes from the list row image rather than the item definition, so it
				// depends on SetListItem having run.
				s_Instance.m_EquippedItemImages[i].spriteName=s_Instance.m_ListItemImages[s_Instance.m_CharInventories[s_Instance.m_Operators[0], i]].spriteName;
				
				// count text
				if(s_Instance.m_CharInventoriesCount[s_Instance.m_Operators[0], i]==1)
				{
					// A single copy shows no number.
					s_Instance.m_EquippedItemCountLabels[i].text="";
				}
				else
				{
					s_Instance.m_EquippedItemCountLabels[i].text=""+s_Instance.m_CharInventoriesCount[s_Instance.m_Operators[0], i];
				}
			}
			else
			{
				// no pic
				s_Instance.m_EquippedItemCountLabels[i].text="";
				s_Instance.m_EquippedItemImages[i].spriteName="empty_tile";
			}
			
			// bcg
			if(s_Instance.m_ActiveInvSlotIdx==i)
			{
				s_Instance.m_EquippedItemBcg[i].color=Color.yellow;
			}
			else
			{
				s_Instance.m_EquippedItemBcg[i].color=Color.white;
			}
			
			// turn off shadow
			s_Instance.m_EquippedItemImages[i].gameObject.transform.localScale=new Vector3(111, 111, 1);
		}
	}
	
	/// <summary>
	/// item_idx is a slot of the active operator. Reaching zero or below empties the slot and hides
	/// its minus icon. A positive change writes m_SelectedItemIdx into the slot, so callers must
	/// have that set to the item being added. A negative change that leaves copies changes only the
	/// count.
	/// </summary>
	public static void AdjustCount(int item_idx, int count)
	{
		if(count==0)
		{
			return;
		}
		
		s_Instance.m_CharInventoriesCount[s_Instance.m_Operators[0], item_idx]+=count;
		
		// last one
		if(s_Instance.m_CharInventoriesCount[s_Instance.m_Operators[0], item_idx]<=0)
		{
			s_Instance.m_EquippedItemMinusIcon[item_idx].enabled=false;
			s_Instance.m_CharInventories[s_Instance.m_Operators[0], item_idx]=-1;
		}
		else if(count>0)
		{
			s_Instance.m_CharInventories[s_Instance.m_Operators[0], item_idx]=s_Instance.m_SelectedItemIdx;
			s_Instance.m_EquippedItemMinusIcon[item_idx].enabled=true;
		}
		
		// effect
		ShowTPChangeEffect();
	}
	
	// return item idx if item is found, -1 otherwise
	public static int GetEquippedItemIdx(int idx)
	{
		// Returns the first matching slot of the active operator.
		for(int i=0;i<6;++i)
		{
			if(s_Instance.m_CharInventories[s_Instance.m_Operators[0], i]==idx)
			{
				return i;
			}
		}
		
		return -1;
	}

	// return free inv slot
	public static int GetFreeInvSlot()
	{
		// Returns -1 when all six slots of the active operator are taken.
		for(int i=0;i<6;++i)
		{
			if(s_Instance.m_CharInventories[s_Instance.m_Operators[0], i]==-1)
			{
				return i;
			}
		}
		
		return -1;
	}	
	
	public static void ShowInfo(string text, Color color)
	{
		s_Instance.m_InfoLabel.text=text;
		s_Instance.m_InfoLabel.color=color;
	}
	
	/// <summary>
	/// char_idx is one-based, from 1 to 4: it reads m_Operators from entry 1 up and indexes the
	/// button arrays at char_idx-1. Example: char_idx 2 makes operator 1 active and highlights
	/// button 1.
	/// </summary>
	public static void SelectChar(int char_idx)
	{
		// setup new operator
		s_Instance.m_Operators[0]=s_Instance.m_Operators[char_idx];
		
		// turn off active char label
		s_Instance.m_ActiveCharName.enabled=false;
		
		// char name
		s_Instance.m_ActiveCharFace.spriteName=s_Instance.m_OperatorFaceNames[s_Instance.m_Operators[char_idx]];
		
		// bcg color
		for(int i=0;i<4;++i)
		{
			s_Instance.m_CharButtonsBcg[i].color=s_Instance.m_CharButtonColor;
			s_Instance.m_OperatorNameLabels[i].color=s_Instance.m_CharButtonColor;
		}
		
		s_Instance.m_CharButtonsBcg[char_idx-1].color=s_Instance.m_CharButtonColorActive;
		s_Instance.m_OperatorNameLabels[char_idx-1].color=Color.yellow;
		
		// setup inv
		s_Instance.m_ActiveInvSlotIdx=GetFreeInvSlot();
		
		RefreshEquippedItems();
	}
	
	private static void ShowTPChangeEffect()
	{
		// tp effect
		s_Instance.m_SelectedItemCostLabel.gameObject.transform.localScale=new Vector3(40, 40, 1);
		// The cost label jumps to scale 40 and then tweens back to 36 over 0.3 seconds, a short
		// pulse.
		TweenScale.Begin(s_Instance.m_SelectedItemCostLabel.gameObject, 0.3f, new Vector3(36F, 36F, 1));
	}
	
	public static void Reset()
	{
		// All four operators are cleared, so purchases on any of them are dropped and TP goes back
		// to 200.
		s_Instance.m_TPAvailable=s_Instance.m_TPInitAvailable;
		
		for(int op_idx=0;op_idx<4;++op_idx)
		{
			for(int item_idx=0;item_idx<6;++item_idx)
			{
				s_Instance.m_CharInventories[op_idx, item_idx]=-1;
				
				s_Instance.m_CharInventoriesCount[op_idx, item_idx]=0;
				
				// Minus icons are shared by all operators and indexed by slot only.
				s_Instance.m_EquippedItemMinusIcon[item_idx].enabled=false;
			}
		}
		
		s_Instance.m_TPSpent=0;
		
		s_Instance.SetInitInvState();
		
		ShowInfo("", Color.clear);

		ShowTPChangeEffect();	
		
		RefreshEquippedItems();
		
		RefreshItemList();
		
		CText.RefreshLabelTexts();
		
		// Ends on the first character button, which is operator 0.
		SelectChar(1);
	}
	
	public static void ToggleBuyTPEffect(bool state)
	{
		// Disabling the tween leaves the last tweened color, so the color stored in Start is put
		// back.
		s_Instance.m_GetTPButtonBcg.GetComponent<TweenColor>().enabled=state;
		if(!state)
		{
			s_Instance.m_GetTPButtonBcg.color=s_Instance.m_GetTPInitColor;
		}
	}
	
	// return null if not equipped in inv
	public static CInvItemDef GetInvItem(int operator_idx, int item_idx, out int item_count, out bool show_in_inv)
	{
		CInvItemDef item=null;
		// Reads the given operator directly, not through m_Operators[0]. An empty slot gives null
		// with show_in_inv false; item_count is still read and is 0 after Reset.
		int item_list_idx=s_Instance.m_CharInventories[operator_idx, item_idx];
	
		if(item_list_idx>=0)
		{
			item=s_Instance.m_AvailableItems[item_list_idx];
		}
		
		if(item!=null)
		{
			show_in_inv=item.m_ShowsInCharInv;
		}
		else
		{
			show_in_inv=false;
		}
		
		item_count=s_Instance.m_CharInventoriesCount[operator_idx, item_idx];
		
		return item;
	}
}
