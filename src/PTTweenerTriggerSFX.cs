/*
 * When fired, passes m_clipID and m_volume to PTAudio.GetInstance().Play2D.
 */
using UnityEngine;
using System;

[Serializable]
public class PTTweenerTriggerSFX : PTTweenerTrigger
{
    public string m_clipID = String.Empty;
    public float m_volume = 1.0f;

    public override void TriggerNow()
    {
        PTAudio.GetInstance().Play2D(m_clipID, m_volume);
    }
}
