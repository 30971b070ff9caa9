/*
 * Warns the player before an item is used up by crafting or scrapping, by queueing a blurred
 * dialog when the item is the last one usable in its slot, the last of its subtype, or equipped.
 * EarlyCheck and LateCheck store the entry and callbacks in fields, so the dialog flow can later
 * call DoDestroyAction or EndDestroyAction, which pass that stored entry to the callbacks. A true
 * return means no warning was needed. When LateCheck returns true, it has already run the destroy
 * callbacks itself. Mode only chooses the scrap or craft wording of each message.
 */
using UnityEngine;
using System.Collections.Generic;

public class DestroyItemChecker : MonoBehaviour
{
    public delegate void ItemCheckCallback(InventoryItemListEntry itemToDestroy);

    public enum Mode
    {
        Crafting,
        Scrapping,
    };

    [SerializeField]
    private PTUIDialogDefinition m_lastSlotItemDialogDef;

    [SerializeField]
    private PTUIDialogDefinition m_warningLastSubTypeDialogDef;

    /// <summary>
    /// Overwritten by each check call; EarlyCheck sets only the end callback and the entry, leaving
    /// any earlier do callback as it was.
    /// </summary>
    private ItemCheckCallback m_callbackDo;
    private ItemCheckCallback m_callbackEnd;
    private InventoryItemListEntry m_itemToDestroy;

    //-------------------------------------------------------------

    public bool EarlyCheck(Mode mode, InventoryItemListEntry itemListEntry, ItemCheckCallback callbackEnd)
    {
        m_callbackEnd = callbackEnd;
        m_itemToDestroy = itemListEntry;

        InventoryItem item = itemListEntry.GetItem();
        
        bool checkContinue = false;

        //Is this the last item in the slot? if so send a warning
        ItemSlot slot = item.GetSlot();

        List<InventoryItem> slotItemList = GameData.GetInstance().GetInventory().GetItemListForSlot(slot, false, true);
        List<InventoryItem> slotList = GameData.GetInstance().GetCraftingData().GetAllSlotItems();

        //filter out slot items as we should count it if its in either slot
        for (int i = 0; i < slotList.Count; i++)
        {
            // Items that sit in crafting-data slots are taken out of the count, so only items
            // outside those slots are counted.
            slotItemList.Remove(slotList[i]);
        }

        int numInSlot = slotItemList.Count;

        // Zero remaining items means a warning; for example, if every listed item for the slot is
        // in a crafting slot, the count drops to 0.
        if (numInSlot == 0)
        {
            //This is the last item in that slot
            string key = null;

            if (mode == Mode.Scrapping)
            {
                key = "STR_LAST_ITEM_FOR_SLOT_SCRAP";
            }
            else
            {
                key = "STR_LAST_ITEM_FOR_SLOT_CRAFT";
            }

            string slotName = InventoryItem.GetSlotName(slot);
            // The message key takes the slot name as its format argument.
            string lastItemForSlotMesg = string.Format(GameText.Get(key), slotName);

            m_lastSlotItemDialogDef.SetExtendedMessage(lastItemForSlotMesg);
            PTUIDialogManager.QueueDialog(m_lastSlotItemDialogDef, PTUIDialogManager.BackgroundMode.Blur);
        }
        else
        {
            checkContinue = true;
        }

        // False means a dialog was queued and the caller should wait for it.
        return checkContinue;
    }

    public bool LateCheck(Mode mode, InventoryItemListEntry itemListEntry, ItemCheckCallback callbackDo, ItemCheckCallback callbackEnd)
    {
        m_callbackDo = callbackDo;
        m_callbackEnd = callbackEnd;
        m_itemToDestroy = itemListEntry;

        InventoryItem item = itemListEntry.GetItem();

        //check if its the last item in its subtype
        ItemSubType subType = item.GetSubType();
        List<InventoryItem> subTypeList = GameData.GetInstance().GetInventory().GetItemListBySubType(subType, true, false);

        // A count of exactly one means this is the only item of its subtype in that list.
        if (subTypeList.Count == 1)
        {
            //Is this the last item for that subtype?

            string key = null;
            if (mode == Mode.Scrapping)
            {
                key = "STR_LAST_SUBTYPE_SCRAP";
            }
            else
            {
                key = "STR_LAST_SUBTYPE_CRAFT";
            }

            // Uses the weapon-subtype name for any subtype.
            string subTypeName = InventoryItem.GetNameForWeaponSubtype(subType);
            string warningMsg = string.Format(GameText.Get(key), subTypeName);

            m_warningLastSubTypeDialogDef.SetExtendedMessage(warningMsg);

            PTUIDialogManager.QueueDialog(m_warningLastSubTypeDialogDef, PTUIDialogManager.BackgroundMode.Blur);

            return false;
        }
        else if (item.IsEquipped())
        {
            //Warning message for if its the last item you can equip
            string key = null;
            if (mode == Mode.Scrapping)
            {
                key = "STR_NOT_LAST_BUT_EQUIPPED_SCRAP";
            }
            else
            {
                key = "STR_NOT_LAST_BUT_EQUIPPED_CRAFT";
            }

            // The equipped warning has no format argument, and it reuses the subtype dialog
            // definition.
            string warningMsg = GameText.Get(key);
            m_warningLastSubTypeDialogDef.SetExtendedMessage(warningMsg);

            PTUIDialogManager.QueueDialog(m_warningLastSubTypeDialogDef, PTUIDialogManager.BackgroundMode.Blur);

            return false;
        }
        else
        {
            // No warning applies, so the stored do and end callbacks run right away.
            DoDestroyAction();

            return true;
        }
    }

    public void DoDestroyAction()
    {
        // Each callback may be null; DoDestroyAction always finishes through EndDestroyAction, so
        // the end callback runs after the do callback.
        if (m_callbackDo != null)
        {
            m_callbackDo(m_itemToDestroy);
        }

        EndDestroyAction();
    }

    public void EndDestroyAction()
    {
        if (m_callbackEnd != null)
        {
            m_callbackEnd(m_itemToDestroy);
        }
    }
}
