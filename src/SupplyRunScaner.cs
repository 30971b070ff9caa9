/*
 * Plays a one-shot scan: after StartScanning, Update spins four parts about their local Z axes
 * until the right part's Z angle falls between 20 and 40 degrees. EndScanning then restores the
 * rotations recorded in Start and marks the scan finished, which callers read through IsScanning
 * and IsFinishedScanning.
 */
using UnityEngine;

public class SupplyRunScaner : MonoBehaviour {

    [SerializeField]
    GameObject m_up;
    [SerializeField]
    GameObject m_down;
    [SerializeField]
    GameObject m_left;
    [SerializeField]
    GameObject m_right;

    [SerializeField]
    float m_rotSpeed;

    bool m_scanning = false;
    bool m_finished = false;

    Quaternion m_upOriginRot;
    Quaternion m_downOriginRot;
    Quaternion m_leftOriginRot;
    Quaternion m_rightOriginRot;

    void Start()
    {
        m_upOriginRot = m_up.transform.rotation;
        m_downOriginRot = m_down.transform.rotation;
        m_leftOriginRot = m_left.transform.rotation;
        m_rightOriginRot = m_right.transform.rotation;
    }

    void Update()
    {
        if (m_scanning)
        {
            m_up.transform.Rotate(0, 0, m_rotSpeed * Time.deltaTime, Space.Self);
            m_down.transform.Rotate(0, 0, m_rotSpeed * Time.deltaTime, Space.Self);
            m_left.transform.Rotate(0, 0, m_rotSpeed * Time.deltaTime, Space.Self);
            m_right.transform.Rotate(0, 0, m_rotSpeed * Time.deltaTime, Space.Self);
            
            // Unity reports eulerAngles.z in the range 0 to 360, so the test ends the scan when
            // the right part's world rotation enters the 20 to 40 degree band.
            if (m_right.transform.rotation.eulerAngles.z > 20 && m_right.transform.rotation.eulerAngles.z < 40)
            {
                EndScanning();
            }
        }
    }

    public void StartScanning()
    {
        m_scanning = true;
        // Clearing the finished flag makes a new scan read as unfinished until it ends.
        m_finished = false;
    }

    public void EndScanning()
    {
        m_up.transform.rotation = m_upOriginRot;
        m_down.transform.rotation = m_downOriginRot;
        m_left.transform.rotation = m_leftOriginRot;
        m_right.transform.rotation = m_rightOriginRot;

        m_scanning = false;
        m_finished = true;
    }

    public bool IsScanning()
    {
        return m_scanning;
    }

    public bool IsFinishedScanning()
    {
        return m_finished;
    }
}
