/*
 * Moves this RectTransform up and down at m_scrollSpeed per second, pausing
 * m_timeToWaitWhenReachingEnd seconds at each end. Start computes the limits once, and Update
 * dispatches on the current state. The component starts in ScrollingDown, the enum's default
 * value.
 */
using UnityEngine;

public class PTUIAutoScrollRect : MonoBehaviour
{
	private enum EScrollState
    {
        ScrollingDown, //0
        ScrollingUp,   //1
        PausedDown,    //2
        PausedUp       //3
    };

    [SerializeField]
    private float m_timeToWaitWhenReachingEnd = 3;
    [SerializeField]
    private float m_containerSize = 800;
    [SerializeField]
    private float m_scrollSpeed = 5;

    private EScrollState m_state;
    private float m_fTimerWaitingAtEnd;

    private float m_minLimit, m_maxLimit;

    private RectTransform m_scrollRect;

    private void Start()
    {
        m_scrollRect = GetComponent<RectTransform>();

        // Example: a height of 2000 and a container of 800 give a max limit of 1200. Size changes
        // after Start are not picked up.
        m_maxLimit = m_scrollRect.sizeDelta.y - m_containerSize;
        m_minLimit = 0;
    }

    private void Update()
    {
        switch (m_state)
        {
            case EScrollState.ScrollingDown: Update_ScrollingDown(); break;
            case EScrollState.PausedDown:
            case EScrollState.PausedUp: Update_Paused(); break;
            case EScrollState.ScrollingUp: Update_ScrollingUp(); break;
        }
    }

    private void Update_ScrollingDown()
    {
        //Scroll down
        m_scrollRect.Translate(Vector3.down * m_scrollSpeed * Time.deltaTime);

        //Reaching up limit ?
        if (m_scrollRect.anchoredPosition.y < m_minLimit)
        {
            m_state = EScrollState.PausedUp;
            m_fTimerWaitingAtEnd = m_timeToWaitWhenReachingEnd;
        }
    }

    private void Update_ScrollingUp()
    {
        //Scroll up
        m_scrollRect.Translate(Vector3.up * m_scrollSpeed * Time.deltaTime);

        //Reaching down limit ?
        if (m_scrollRect.anchoredPosition.y > m_maxLimit)
        {
            m_state = EScrollState.PausedDown;
            m_fTimerWaitingAtEnd = m_timeToWaitWhenReachingEnd;
        }
    }

    private void Update_Paused()
    {
        //Waiting for several seconds when reaching an end
        m_fTimerWaitingAtEnd -= Time.deltaTime;

        //Time expired ?
        if (m_fTimerWaitingAtEnd <= 0)
        {
            // Each pause hands over to the opposite direction of the move that reached the end:
            // PausedUp follows downward movement and resumes upward.
            if (m_state == EScrollState.PausedDown)
                m_state = EScrollState.ScrollingDown;
            else if (m_state == EScrollState.PausedUp)
                m_state = EScrollState.ScrollingUp;
        }
    }
}
