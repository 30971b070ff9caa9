/*
 * Moves a UI element so it follows the pointer while the left button is held, and exposes itself
 * through two static slots so receivers can find it. ActivateAndBeginDrag shows the object, turns
 * off its raycast blocking so elements underneath keep getting pointer events, and makes it the
 * current draggable. When the button is released, Update stores it as the last dropped object. On
 * its next Update it calls End, hides itself and clears both slots, so receivers can only claim
 * the drop in between.
 */
using UnityEngine;

public class PTUIDraggable : MonoBehaviour {

    [SerializeField]
    PTUIScreenGroup m_screenGroup;
    [SerializeField]
    CanvasGroup m_canvasGroup;

    bool m_beingDragged;

    RectTransform m_cachedRT;
    RectTransform m_cachedParentRT;

    [SerializeField]
    Vector2 m_offsetFromTouchPosition;
    [SerializeField]
    GameObject m_offsetObject;

    static PTUIDraggable s_lastDroppedObject;
    static PTUIDraggable s_currentObject;

    public void ActivateAndBeginDrag() {

        gameObject.SetActive(true);
            
        m_canvasGroup.blocksRaycasts = false;

        m_beingDragged = true;
        s_lastDroppedObject = null; s_currentObject = this;

        Begin();
        UpdatePosition();
    }

    void Awake() {

        m_cachedRT = GetComponent<RectTransform>();
        m_cachedParentRT = transform.parent.GetComponent<RectTransform>();
    }

    void Update() {

        if (m_beingDragged) {

            UpdatePosition();

            if (PTMouse.GetButtonUp(0)) {
                s_lastDroppedObject = this;
                m_canvasGroup.blocksRaycasts = true;
                m_beingDragged = false;
            }
        }

        else {

            if (s_lastDroppedObject == this) {

                End();
                s_lastDroppedObject = null;
                gameObject.SetActive(false);
                s_currentObject = null;
            }
        }
    }

    public void UpdatePosition() {
        Vector2 position = PTMouse.Position;
        Vector2 finalPos;
        // Converts the screen point into the parent's local space, so setting localPosition puts
        // this element's pivot under the pointer.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_cachedParentRT, position, PTUIScreenManager.GetMainCamera(), out finalPos);
        m_cachedRT.localPosition = finalPos;

        if(m_offsetObject != null) { m_offsetObject.transform.localPosition = m_offsetFromTouchPosition; }
    }

    public static PTUIDraggable GetDroppedDraggable() { return s_lastDroppedObject; }
    public static PTUIDraggable GetCurrentDraggable() { return s_currentObject; }

    public virtual void Begin() { }
    public virtual void End() { }
    public virtual void RespondToDrop(PTUIDragReceiver receiver) { }
    public virtual void Highlight(bool highlight) { }
}
