/// <summary>
/// Holds one ingredient slot of a crafting pipeline, with the assigned item plus a cached copy of
/// its quality, sub-type and PVP flag taken when AssignItem is called. Only the cached values are
/// saved and loaded, under keys made from the pipeline prefix and slot number. After a load the
/// item reference is null while the cached values stay restored.
/// </summary>
public class GameDataCraftingSlot
{
	private ItemQuality m_quality;
	private ItemSubType m_subType;
	private InventoryItem m_item;
	private bool m_isPVP;
    
    public GameDataCraftingSlot()
	{
		
    }
	   
	public void AssignItem(InventoryItem item)
	{
		m_item = item;
		// The item must be non-null, since its properties are read straight away.
		m_quality = item.GetQuality();
		m_subType = item.GetSubType();
		m_isPVP = item.HasPVPStats();
	}
	
	public void UnassignItem()
	{
		m_item = null;
		m_quality = ItemQuality.Common;
		m_subType = ItemSubType.None;
		m_isPVP = false;
	}
	
	public ItemQuality GetQuality()
	{
		return m_quality;
	}
	
	public ItemSubType GetSubType()
	{
		return m_subType;
	}
	
	public InventoryItem GetItem()
	{
		return m_item;
	}
	
	public bool GetIsPVP()
	{
		return m_isPVP;
	}
	
	public void Load(RenleRen kvs, string piplineStr, int s)
	{
		m_quality = kvs.GetEnum<ItemQuality>(piplineStr + ".Quality" + s, ItemQuality.Common);
		m_subType = kvs.GetEnum<ItemSubType>(piplineStr + ".SubType" + s, ItemSubType.None);
		m_isPVP = kvs.GetBool(piplineStr + ".IsPVP" + s, false);
	}
	
	public void Save(RenleRen kvs, string piplineStr, int s)
	{
		kvs.SetEnum(piplineStr + ".Quality" + s, m_quality);
		kvs.SetEnum(piplineStr + ".SubType" + s, m_subType);
		kvs.SetBool(piplineStr + ".IsPVP" + s, m_isPVP);
	}
}
