/// <summary>
/// One kind of item that a loot crate can hold: a slot and, for weapons, a subtype, with its weight
/// in the pick.
/// </summary>
public class LootDroppable
{
	public ItemSlot m_slot;
	public ItemSubType m_subType;
	public float m_weight;

	public LootDroppable(ItemSlot slot, ItemSubType subType, float weight)
	{
		m_slot = slot;
		m_subType = subType;
		m_weight = weight;
	}
}
