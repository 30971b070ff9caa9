/*
 * Lays out a sagging cable between two transforms, in edit mode as well as in play. It samples six
 * points on the line from an offset start to an offset end and lowers each one along a sine arc.
 * It then moves and orients the control-point transforms onto those samples.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LightningCannonCable : MonoBehaviour
{
    public Transform m_firstPoint;
    public Transform[] m_controlPointsOnCurve;

    public Vector3 m_firstPointOffset;
    public Vector3 m_finalPointOffset;

    public Transform m_targetPoint;

    const int k_numPoints = 6;
    private Vector3[] m_points = new Vector3[k_numPoints];
    /// <summary>
    /// The spacing is uneven and denser near both ends; the entry count must match k_numPoints.
    /// </summary>
    private float[] m_lerpValues = { 0.0f, 0.15f, 0.35f, 0.65f, 0.85f, 1.0f };

    void Start()
    {
        
    }

    void LateUpdate()
    {
        if (m_firstPoint != null && m_targetPoint != null)
        {
            Vector3 prevPos = m_firstPoint.position + m_firstPoint.TransformVector(m_firstPointOffset);

            Vector3 targetPos = m_targetPoint.position - m_targetPoint.TransformVector(m_finalPointOffset);

            float sagAmount = 1.0f;

            for (int i = 0; i < k_numPoints; i++)
            {
                float lerpValue = m_lerpValues[i];

                m_points[i] = Vector3.Lerp(prevPos, targetPos, lerpValue);
                // The drop is sin(t·π) times sagAmount: 0 at both ends, about 0.45 at t 0.15 and
                // 0.89 at t 0.35.
                m_points[i].y -= Mathf.Sin(lerpValue * Mathf.PI) * sagAmount;
                
                if (i > 0)
                {
                    Debug.DrawLine(m_points[i - 1], m_points[i], Color.red);
                }
            }

            for (int i = 0; i < k_numPoints; i++)
            {
                // m_controlPointsOnCurve needs at least six entries, or this index throws.
                m_controlPointsOnCurve[i].position = m_points[i];

                // Clamping gives the end points a one-sided difference, while inner points use the
                // difference of their two neighbours.
                int pre = Mathf.Clamp(i - 1, 0, k_numPoints - 1);
                int post = Mathf.Clamp(i + 1, 0, k_numPoints - 1);

                Vector3 dir = m_points[post] - m_points[pre];
                m_controlPointsOnCurve[i].LookAt(m_points[i] + dir);
                // After facing along the curve, each point is turned a quarter turn about its
                // local up axis.
                m_controlPointsOnCurve[i].Rotate(Vector3.up, -90.0f, Space.Self);
            }
        }
    }
}
