/*
 * Holds one virtual SetUp that does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class UICampaignMapComponent : MonoBehaviour
{
	public virtual void SetUp(bool fullRefresh = false)
	{
	}
}
