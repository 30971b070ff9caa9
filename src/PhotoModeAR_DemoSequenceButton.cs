/*
 * Button callback that records the play-cinematic analytics event, then starts the demo through
 * the static Instance.
 */
using UnityEngine;

public class PhotoModeAR_DemoSequenceButton : MonoBehaviour
{
	public void PlayDemoSequence()
    {
        Analytics.GetCastedInstance().RecordEvent_PhotoModePlayCinematic();
        PhotoModeAR_DemoSequence.Instance.Play();
    }
}
