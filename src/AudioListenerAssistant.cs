using UnityEngine;

[RequireComponent(typeof(AudioListener))]
public class AudioListenerAssistant : MonoBehaviour {

	void Awake () {

        // The most recently awakened instance replaces any earlier one as the shared Instance.
        s_instance = this;
	}

    public static AudioListenerAssistant Instance { get { return s_instance; } }

    public void Attach( Transform t = null )
    {
        // Parenting to the given transform first makes local position and rotation relative to it,
        // placing the listener at its origin, or at the scene origin when none is given.
        transform.SetParent(t);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }


    /* DATA */

    static AudioListenerAssistant s_instance = null;
}
