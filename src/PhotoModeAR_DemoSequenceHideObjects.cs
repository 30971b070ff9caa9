using UnityEngine;

/// <summary>
/// Deactivates the listed objects while the demo plays and reactivates them afterwards.
/// </summary>
public class PhotoModeAR_DemoSequenceHideObjects : MonoBehaviour
{
	public GameObject[] m_objectsToHide;

    void Awake ()
    {
        // Applied in Awake so the objects start in the right state before the first frame.
        Update();
    }

    void Update ()
    {
        // Hides all objects whilst the Demo Sequence is Playing
        foreach (var obj in m_objectsToHide)
        {
            obj.SetActive(!PhotoModeAR_DemoSequence.IsPlaying());
        }
    }
}
