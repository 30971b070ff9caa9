/*
 * Flashes an image: TriggerNow_ shows it white, and Update switches it to m_mainColor after 0.15
 * s, then hides it once m_flashDuration has passed, timed with RealTime. The public static
 * TriggerNow has an empty body and is marked Conditional on PT_DEBUG, so calls to it are dropped
 * wherever that symbol is not defined. Awake destroys the GameObject the component sits on.
 */
using UnityEngine;


class UIDebugEventFlash : MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.Image m_image;
    [SerializeField] private float m_flashDuration = 1.0f;

    bool m_visible = false;
    float m_timeStarted = float.MinValue;
    bool m_isWhite;
    Color m_mainColor = Color.green;


    [System.Diagnostics.Conditional("PT_DEBUG")]
    public static void TriggerNow()
    {
    }


    void Awake()
    {
        Destroy(this.gameObject);
    }

    void TriggerNow_()
    {
        m_timeStarted = RealTime.time;
        m_image.color = Color.white;
        m_isWhite = true;
        m_image.gameObject.SetActive(true);
        m_visible = true;
    }

    void Update()
    {
        if (m_visible)
        {
            if (m_isWhite && RealTime.time >= (m_timeStarted + 0.15f))
            {
                m_image.color = m_mainColor;
                m_isWhite = false;
            }
            if (RealTime.time >= (m_timeStarted + m_flashDuration))
            {
                m_image.gameObject.SetActive(false);
                m_visible = false;
            }
        }
    }
}
