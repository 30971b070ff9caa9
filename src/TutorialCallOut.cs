/*
 * Points a tutorial arrow at a button found by name, with one callout shown at a time through the
 * static s_current. Open finds the target and its Button, hooks Close to the click unless the
 * intervention is drag-and-drop, activates itself and places the arrow. Update re-places the arrow
 * each frame while active. Close unhooks the listener, clears s_current, and opens the
 * intervention that Open queued when one arrived during a callout and asked to wait. Only one
 * queued intervention is kept, and a later one replaces it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TutorialCallOut : MonoBehaviour
{
    [SerializeField]
    private InterventionArrow m_arrow;

    [SerializeField]
    private float m_defaultOffset;

    private Vector3? m_cachedTargetPosition;
    private GameObject m_targetObject;
    private Button m_button;

    private InterventionPopup m_intervention = null;
    private static InterventionPopup s_nextIntervention = null;
    public static string CurrentlyDisplayedCalloutID
    {
        get
        {
            // Empty when nothing is shown; otherwise the scene name of the current intervention.
            return s_current == null ? string.Empty : s_current.m_intervention.CustomScene.Name;
        }
    }
    private static TutorialCallOut s_current;
    private static TutorialCallOut s_instance;

    private string m_targetButtonName = string.Empty;

    private void Awake()
    {
        // Hidden on wake so that Update runs only after Open activates the object.
        s_instance = this;
        gameObject.SetActive(false);
    }

    public static TutorialCallOut GetInstance()
    {
        return s_instance;
    }

    public void Open(InterventionPopup intervention)
    {
        // Without WaitForCurrentToClose, the new intervention takes over at once and Close is not
        // called for the old one.
        if (s_current != null && intervention.WaitForCurrentToClose)
        {
            s_nextIntervention = intervention;
            return;
        }

        m_intervention = intervention;

        GameObject oldTargetObject = m_targetObject;
        m_targetObject = GameObject.Find(intervention.ButtonName);
        // If the name or the Button is not found, the callout stays hidden, but m_intervention has
        // already been replaced.
        if(m_targetObject != null)
        {
            if(m_targetObject != oldTargetObject)
            {
                // If target changed, clear cached position to
                // force it to be recalculated, which includes
                // hiding or showing the arrow as necessary.
                m_cachedTargetPosition = null;
            }

            m_button = m_targetObject.GetComponent<Button>();
            if (m_button == null)
            {
                m_button = m_targetObject.GetComponentInChildren<Button>();
            }

            if (m_button != null)
            {
                m_targetButtonName = m_button.name;
                if(!intervention.DragAndDrop)
                {
                    m_button.onClick.AddListener(this.Close);
                }

                s_current = this;

                gameObject.SetActive(true);

                UpdateArrowPosition(intervention.ArrowAngle, intervention.ArrowDistanceOffset);
            }
        }
    }

    private void Update()
    {
        UpdateArrowPosition(m_intervention.ArrowAngle, m_intervention.ArrowDistanceOffset);
    }

    private void UpdateArrowPosition(float arrowAngle, float arrowDistanceOffset)
    {
        if (m_targetObject == null)
        {
            Close();
            return;
        }

        // The arrow hides if the button's name no longer matches the one recorded in Open.
        bool targetButtonNotAdded = !string.Equals(m_button.name, m_targetButtonName);
        bool show = !targetButtonNotAdded && m_targetObject.activeInHierarchy;
        
        // Recalculates only when the arrow was never placed, the target moved, or its visibility
        // must change, so it is not reparented every frame.
        if (!m_cachedTargetPosition.HasValue || m_cachedTargetPosition.Value != m_targetObject.transform.position
        || m_arrow.gameObject.activeInHierarchy != show)
        {
            // The arrow is parented to the target without keeping its world pose, so the offset is
            // applied in the target's space. It is then moved back keeping its world pose, and its
            // scale is reset to one.
            m_arrow.transform.SetParent(m_targetObject.transform, false);

            RectTransform rectTransform = m_button.GetComponent<RectTransform>();
            Vector2 rectCenter = new Vector2(
                (rectTransform.rect.min.x + rectTransform.rect.max.x) * 0.5f,
                (rectTransform.rect.min.y + rectTransform.rect.max.y) * 0.5f);

            m_arrow.SetRotationAndOffset(rectCenter, arrowAngle, m_defaultOffset + arrowDistanceOffset);

            m_arrow.transform.SetParent(gameObject.transform, true);
            m_arrow.transform.localScale = Vector3.one;

            m_arrow.gameObject.SetActive(show);

            m_cachedTargetPosition = m_targetObject.transform.position;
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);

        if (m_targetObject != null)
        {
            if (m_button == null) m_button = m_targetObject.GetComponent<Button>();
            if (m_button != null)
            {
                if(!m_intervention.DragAndDrop)
                {
                    m_button.onClick.RemoveListener(this.Close);
                }
                m_button = null;
            }
        }

        s_current = null;

        if(s_nextIntervention != null)
        {
            // Open runs while s_current is null, so the queued intervention is shown rather than
            // queued again; the slot is cleared afterwards.
            Open(s_nextIntervention);
            s_nextIntervention = null;
        }
    }
    public static void CloseCurrent()
    {
        if (s_current != null)
        {
            s_current.Close();
        }
    }
}
