/*
 * When taken from the pool, each effect shakes the camera with its small, big or custom setting,
 * then plays its audio attached to its own transform if an audio ID is set.
 */
using UnityEngine;

public class CharacterEffect : PTPoolable {

    public enum CameraShakeType
    {
        Small,
        Big,
        Custom
    }

    public CameraShakeType m_cameraShakeType;
    public float m_customShakeForce;
    public float m_customShakeDuration;
    public string m_effectAudioID;

    public override void OnAllocFromPool()
    {
		switch (m_cameraShakeType)
		{
			case CameraShakeType.Small:
				CameraManager.GetInstance().TriggerSmallShake();
				break;
			case CameraShakeType.Big:
				CameraManager.GetInstance().TriggerBigShake();
				break;
			case CameraShakeType.Custom:
				CameraManager.GetInstance().TriggerCustomShake(m_customShakeForce, m_customShakeDuration);
				break;
		}
        if (m_effectAudioID != null)
        {
            PTAudio.GetInstance().Play(m_effectAudioID, Vector3.zero, 1f, false, transform, false);
        }
    }

    /// <summary>
    /// Reports completion at once; subclasses can override this to keep an effect running longer.
    /// </summary>
    public virtual bool IsFinished()
    {
        return true;
    }
}
