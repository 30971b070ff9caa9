/*
 * Slides a bar up into place after Show and back down after Hide, then deactivates it. Update
 * moves m_fFade toward 1 or 0 at m_fFadeSpeed per second of real time and offsets the bar from
 * m_vInitialPos to match; Hide(true) deactivates at once.
 */
using UnityEngine;

public class UISharedButtonBarBase : MonoBehaviour
{
    protected float m_fFade = 0.0f;
    /// <summary>
    /// At 4 per second, a full slide in or out takes 0.25 seconds.
    /// </summary>
    protected float m_fFadeSpeed = 4.0f;
    protected bool m_bVisible = false;
    protected Vector3 m_vInitialPos;

    /************************
     Publicly visible components
     ************************/
    public void Show()
    {
        gameObject.SetActive(true);
        m_bVisible = true;
    }

    public void Hide(bool bImmediate = false)
    {
        m_bVisible = false;
        if(bImmediate)
        {
            gameObject.SetActive(false);
            m_fFade = 0.0f;
        }
    }

    /************************
     Unity functions
     ************************/
    public void Update()
    {
        float fRealDeltaTime = RealTime.deltaTime;

        // Fade the bar as we appear
        if (m_bVisible)
        {
            m_fFade = Mathf.Min(1.0f, m_fFade + (fRealDeltaTime * m_fFadeSpeed));
        }
        else
        {
            m_fFade = Mathf.Max(0.0f, m_fFade - (fRealDeltaTime * m_fFadeSpeed));
            if (m_fFade <= 0.0f)
            {
                gameObject.SetActive(false);
            }
        }

        // Move the bar
        Vector3 vCurPos = m_vInitialPos;
        // A fade of 0 puts the bar 150 units below its start; a fade of 1 puts it at its start.
        vCurPos.y += Mathf.Lerp(-150.0f, 0.0f, PTMath.EaseIn(m_fFade));
        transform.localPosition = vCurPos;
    }
}
