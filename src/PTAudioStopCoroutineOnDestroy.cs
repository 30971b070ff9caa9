/*
 * When this object is destroyed, asks the PTAudio singleton to stop the coroutine tied to the
 * AudioSource given to Setup. It does nothing if Setup was never called or PTAudio has no
 * instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PTAudioStopCoroutineOnDestroy : MonoBehaviour
{
    AudioSource m_AudioSource;

    void OnDestroy()
    {
        PTAudio audio = PTAudio.GetInstance();

        if (audio != null
                && m_AudioSource != null)
        {
            audio.StopCoroutineOnAudioSourceDestroy(m_AudioSource);
        }
    }

    public void Setup(AudioSource src)
    {
        m_AudioSource = src;
    }

}
