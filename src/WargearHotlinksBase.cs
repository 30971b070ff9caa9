/*
 * Base for slot hotlink panels; its Refresh does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class WargearHotlinksBase : MonoBehaviour
{
	public virtual void Refresh(ItemSlot selectedSlot)
	{
	}
}
