/*
 * Fades this object's CanvasGroup toward fully visible or fully hidden at a fixed rate per second.
 * Show and Hide set the target alpha and can snap to it at once, and Update moves the alpha a step
 * closer each frame.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupAlphaController : MonoBehaviour 
{
	private CanvasGroup m_canvasGroup;

    [SerializeField]
    private float m_animationBlendSpeed = 2.5f;
    private float m_targetAlpha;

	void Awake () 
    {
		GetCanvasReference();
        // Forced, so the group starts invisible instead of fading out on its first frames.
        Hide(true);
	}
	
	void Update () 
    {
        // In case we spawn manager objects or come out of disable status
        GetCanvasReference();

        // Animate the blend in/out of visibility
        m_canvasGroup.alpha = Mathf.MoveTowards(m_canvasGroup.alpha, m_targetAlpha, m_animationBlendSpeed * Time.deltaTime);
	}

    public void Show(bool force = false)
    {
        GetCanvasReference();
        m_targetAlpha = 1f; // fully visible
        if(force)
        {
            m_canvasGroup.alpha = m_targetAlpha;
        }
    }
    public void Hide(bool force = false)
    {
        GetCanvasReference();
        m_targetAlpha = 0f; // fully hidden
        if (force)
        {
            m_canvasGroup.alpha = m_targetAlpha;
        }
    }

    /// <summary>
    /// Show and Hide also call this, so they work even if they run before Awake.
    /// </summary>
    private void GetCanvasReference()
    {
        if(m_canvasGroup == null)
        {
            m_canvasGroup = GetComponent<CanvasGroup>();
        }
    }
}
