// One slot of a character's inventory.
public struct InventorySlotContent
{
    public bool         isUsed;
    public CInvItemDef  itemType;
    public int          itemCount;
}
