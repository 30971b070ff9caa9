/*
 * Turns its object to face the main camera every frame, in edit mode too, pivoting around the
 * local position recorded in Awake. In play mode it also pulls the object toward the camera and
 * can spin it about its facing axis. The parent methods move it under a temporary parent and back.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PTCameraFacingGlow : MonoBehaviour
{
    public float DistanceForward = 1.0f;
    public bool Rotate;
    public float RotationSpeed;
    protected float m_fAngle = 0.0f;

    public GameObject m_Camera;

	protected Camera m_Cam;
    protected Transform m_camTrans;

    protected Vector3 m_pos;
    protected Quaternion m_rot;
    protected Transform m_trans;
    protected Transform m_realParent;

    void Awake()
    {
        m_trans = transform;
        m_pos = m_trans.localPosition;
    }
	
	void Update ()
    {
		// Camera.main is looked up until one is found, then cached.
		if (null == m_Cam)
		{
            m_Cam = Camera.main;
			if(m_Cam != null)
			{
                m_camTrans = m_Cam.transform;
            }
		}
			
		if ((null != m_Cam) && (m_trans.parent != null))
        {
            // The anchor is the stored local position mapped through the current parent, so the
            // forward pull never accumulates across frames.
            Vector3 m_LookAt = m_trans.parent.TransformPoint(m_pos);

            m_trans.rotation = Quaternion.LookRotation(m_camTrans.position - m_LookAt);

            if (Application.isPlaying && (DistanceForward != 0))
            {
                float fDist = (m_camTrans.position - m_LookAt).magnitude;
                // The pull is capped at half the camera distance: 10 units away with
                // DistanceForward 1 gives 1, and 1 unit away gives 0.5.
                float extraDist = Mathf.Min(fDist * 0.5f, DistanceForward);
                m_trans.position = m_LookAt + m_trans.forward * extraDist;
            }
			
            if (Rotate)
            {
                m_fAngle += RotationSpeed * Time.deltaTime;
                // m_fAngle is cumulative and is reapplied each frame after LookRotation resets the
                // rotation.
                m_trans.Rotate(Vector3.forward, m_fAngle, Space.Self);
            }
        }
	}

    public void StoreParentBeforeBatching(Transform tempParent)
    {
        m_realParent = transform.parent;
        // Passing false keeps the local transform values, so the world placement follows the
        // temporary parent.
        transform.SetParent(tempParent, false);
    }

    public void RestoreParentAfterBatching()
    {
        // Must follow StoreParentBeforeBatching; the stored parent is cleared afterwards.
        transform.SetParent(m_realParent, false);
        m_realParent = null;
    }
}
