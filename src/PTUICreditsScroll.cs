/*
 * Moves the credits area up every LateUpdate and snaps the ScrollRect back to the top once its
 * vertical normalized position drops below m_maxLimit, so the credits loop. Reset must be called
 * to set that limit; until then it is 0.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class PTUICreditsScroll : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_scrollArea;
    [SerializeField]
    private float m_threshold = 20;
    [SerializeField]
    private float m_scrollSpeed = 5;

    private ScrollRect m_scrollRect;
    private float m_maxLimit;

    private void Awake()
    {
        m_scrollRect = GetComponent<ScrollRect>();
        m_scrollRect.verticalNormalizedPosition = 1;
    }

    public void Reset()
    {
        m_scrollRect.verticalNormalizedPosition = 1;
        // Example: a threshold of 20 on an area 2000 high gives a limit of 0.01.
        m_maxLimit = m_threshold / m_scrollArea.rect.height;
    }

    private void LateUpdate()
    {
        //translate scroll area
        m_scrollArea.Translate(Vector3.up * m_scrollSpeed * Time.deltaTime);

        //reached max limit ?
        if (m_scrollRect.verticalNormalizedPosition < m_maxLimit)
        {
            m_scrollRect.verticalNormalizedPosition = 1;
        }
    }
}
