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
        // Unparenting first makes local position and rotation equal world values, placing the
        // listener at the scene origin.
        transform.SetParent(null);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }


    /* DATA */

    static AudioListenerAssistant s_instance = null;
}
