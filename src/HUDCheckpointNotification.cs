/*
 * A notification that starts hidden and tweens in on Show. It tweens back out after two seconds,
 * then deactivates itself once the reverse tween has settled at zero.
 */
using UnityEngine;

public class HUDCheckpointNotification : MonoBehaviour
{
    private PTTweener m_Tweener;
    private float m_fDeactivateTimer = 0; // Used to hide the notification after a little while.

    private const float c_fDeactivateTime = 2;

    private void Awake()
    {
        m_Tweener = GetComponent<PTTweener>();
        gameObject.SetActive(false);
    }

    public void Show()
    {
        m_fDeactivateTimer = 0;
        gameObject.SetActive(true);
        m_Tweener.Play(true);
    }

    private void OnDisable()
    {
        m_fDeactivateTimer = 0;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (m_fDeactivateTimer < c_fDeactivateTime)
        {
            m_fDeactivateTimer += Time.deltaTime;
            if (m_fDeactivateTimer >= c_fDeactivateTime)
            {
                m_Tweener.Play(false);
            }
        }
        else if (!m_Tweener.IsTweening() && m_Tweener.GetTweenValue() <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
