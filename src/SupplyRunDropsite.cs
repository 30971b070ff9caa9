/*
 * Animates a drop-site marker: each frame two locator objects spin in opposite directions about
 * their local Y axis, and a launch pod turns about its local Z axis. OnEnable records the pod's
 * rotation and works out its speed, and OnDisable puts that rotation back, so every activation
 * starts from the same pose.
 */
using UnityEngine;

public class SupplyRunDropsite : MonoBehaviour
{
    [SerializeField]
    int m_ID;

    [SerializeField]
    GameObject m_locaterInner;

    [SerializeField]
    GameObject m_locaterOutter;
    
    [SerializeField]
    GameObject m_locationPivot;

    [SerializeField]
    GameObject m_launchPod;
    Quaternion m_launchPodOriginalRot;

    [SerializeField]
    float m_launchPodEndDegree = 10;

    [SerializeField]
    float m_launchPodTime = 3f;

    [SerializeField]
    float m_rotSpeed = 60f;

    float m_launchPodSpeed = 5f;

    void OnEnable()
    {
        m_launchPodOriginalRot = m_launchPod.transform.rotation;

        // Speed is in degrees per second and covers the gap from the current Z angle to the end
        // angle in m_launchPodTime seconds, made positive. For example, a current angle of 0, an
        // end angle of 10 and 3 s give about 3.33.
        float currAngle = m_launchPod.transform.localRotation.eulerAngles.z;
        float increasingValue = m_launchPodEndDegree - currAngle;
        m_launchPodSpeed = increasingValue / m_launchPodTime;
        if(m_launchPodSpeed < 0)
        {
            m_launchPodSpeed *= -1;
        }
    }

    void OnDisable()
    {
        m_launchPod.transform.rotation = m_launchPodOriginalRot;
    }

    void Update()
    {
        m_locaterInner.transform.Rotate(0, m_rotSpeed * Time.deltaTime, 0, Space.Self);

        m_locaterOutter.transform.Rotate(0, -m_rotSpeed * Time.deltaTime, 0, Space.Self);

        m_launchPod.transform.Rotate(0, 0, -m_launchPodSpeed * Time.deltaTime, Space.Self);
    }

    public GameObject GetLocaterInner()
    {
        return m_locaterInner;
    }

    public GameObject GetLocaterOutter()
    {
        return m_locaterOutter;
    }

    public GameObject GetLocationPivot()
    {
        return m_locationPivot;
    }

    public int GetID()
    {
        return m_ID;
    }
}
