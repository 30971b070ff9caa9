/*
 * Opens and closes the two halves of the forge cast from a single value. Awake records the start
 * positions and the base piston width, and UpdateObjects offsets from those stored values, so
 * repeated calls set positions rather than adding to them.
 */
using UnityEngine;

public class Crafting_Cast : MonoBehaviour
{
    [SerializeField]
    private GameObject m_leftCast;
    [SerializeField]
    private RectTransform[] m_leftPistons;
    [SerializeField]
    private GameObject[] m_leftWheels;

    [SerializeField]
    private GameObject m_rightCast;
    [SerializeField]
    private RectTransform[] m_rightPistons;
    [SerializeField]
    private GameObject[] m_rightWheels;

    [SerializeField]
    private float m_distanceChange = 36;

    private float m_leftCastStartX;
    private float m_rightCastStartX;
    private float m_pistonMinSize;
    private float m_jointMinSize;
    
    private void Awake()
    {
        m_leftCastStartX = m_leftCast.transform.localPosition.x;
        m_rightCastStartX = m_rightCast.transform.localPosition.x;
        // All pistons on both sides share the width of the first left piston as their base.
        m_pistonMinSize = m_leftPistons[0].sizeDelta.x;
    }

    public void UpdateObjects(float val)
    {
        // With val 0.5 and the default distance of 36, changeDistance is 18: the left cast moves
        // +18 on X, the right moves -18, and every piston is 18 wider than its base.
        float changeDistance = val * m_distanceChange;

        // left cast
        Vector3 pos = m_leftCast.transform.localPosition;
        pos.x = m_leftCastStartX + changeDistance;
        m_leftCast.transform.localPosition = pos;

        // right cast
        pos = m_rightCast.transform.localPosition;
        pos.x = m_rightCastStartX - changeDistance;
        m_rightCast.transform.localPosition = pos;

        // pistons
        Vector2 size;
        // Exactly three pistons per side are sized, so both piston arrays need at least three
        // entries.
        for (int i = 0; i < 3; i++)
        {
            size = m_leftPistons[i].sizeDelta;
            size.x = m_pistonMinSize + changeDistance;
            m_leftPistons[i].sizeDelta = size;

            size = m_rightPistons[i].sizeDelta;
            size.x = m_pistonMinSize + changeDistance;
            m_rightPistons[i].sizeDelta = size;
        }
    }
}
