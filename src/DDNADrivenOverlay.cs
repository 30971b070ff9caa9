/*
 * Shows or hides its own game object, when ActivateIfNecessary is called, by whether the server
 * reports the serialized timed event as active.
 */
using UnityEngine;

public class DDNADrivenOverlay : MonoBehaviour
{
	[SerializeField]
	[Tooltip("The DDNA Timed Event that drives this overlay")]
	private DDNACampaignManager.TimedEventTypes TimedEvent;

	public void ActivateIfNecessary()
	{
		gameObject.SetActive(IsOverlayAllowed());
	}

	private bool IsOverlayAllowed()
	{
		return DDNACampaignManager.GetInstance().IsServerTimedEventActive(TimedEvent);
	}
}
