/*
 * Plays demo-sequence sounds selected by index, attached either to the enemy's explosion source or
 * to the knight transform. On Awake it overrides the knight's FootstepAudio down and up thresholds
 * with this component's values.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhotoModeAR_DemoSequenceAudio : MonoBehaviour
{
    [SerializeField] private Transform m_knightTransform;
    [SerializeField] private List<PhotoModeAR_DemoSequenceAudioData> m_audioData = new List<PhotoModeAR_DemoSequenceAudioData>();
    [SerializeField] private float m_knightFootstepDownThreshold = 0.035f;
    [SerializeField] private float m_knightFootstepUpThreshold = 0.038f;

    void Awake()
    {
        if (m_knightTransform != null)
        {
            var footstepAudio = m_knightTransform.gameObject.GetComponent<FootstepAudio>();

            if (footstepAudio != null)
            {
                footstepAudio.m_DownThreshold = m_knightFootstepDownThreshold;
                footstepAudio.m_UpThreshold = m_knightFootstepUpThreshold;
            }
        }
    }
    
    /// <summary>
    /// index selects an entry in m_audioData, so an out-of-range index throws. Instance is read
    /// only when the entry is OnEnemy, because of the short-circuit. If the chosen target is
    /// missing, null is passed as the follow transform together with Vector3.zero.
    /// </summary>
    public void PlayAudio (int index)
    {
        var audioData = m_audioData[index];
        Transform transform;

        if (audioData.OnEnemy && PhotoModeAR_DemoSequence.Instance.EnemyAudioTransform != null)
        {
            transform = PhotoModeAR_DemoSequence.Instance.EnemyAudioTransform;
        }
        else if (!audioData.OnEnemy && m_knightTransform != null)
        {
            transform = m_knightTransform;
        }
        else
        {
            transform = null;
        }
         
        PTAudio.GetInstance().Play(audioData.AudioID, Vector3.zero, 1f, false, transform, false);
    }
}

/// <summary>
/// One audio cue: the PTAudio id and whether it follows the enemy or the knight.
/// </summary>
[System.Serializable]
public class PhotoModeAR_DemoSequenceAudioData
{
    public bool OnEnemy;
    public string AudioID = string.Empty;
}
