using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tracks whether the pointer is over this receiver while a drag is under way, and hands the
/// dropped draggable its drop response.
/// </summary>
public class PTUIDragReceiver : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    enum PointerCondition { Inactive, Active, Deactivating }
    PointerCondition m_pointerCondition;
    bool m_pointerInside;

    /// <summary>
    /// Entering only counts while the primary button is held, so hovering without dragging never
    /// arms the receiver.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) {

        if (PTMouse.GetButton(0)) {
            //if highlight at this moment, it means that this Draggable is over this DragReceiver,
            //but we only react to the mouse pointer *entering* the DragReceiver after we've captured the Draggable
            m_pointerCondition = PointerCondition.Active;
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        // Leaving an armed receiver passes through Deactivating so a drop released on the same
        // frame as the exit is still caught in Update.
        if (m_pointerCondition == PointerCondition.Active) { m_pointerCondition = PointerCondition.Deactivating; }
        else { m_pointerCondition = PointerCondition.Inactive; }
    }

    void Update() {

        // Highlight is refreshed every frame for whichever draggable is current, on or off.
        PTUIDraggable draggable = PTUIDraggable.GetCurrentDraggable();
        if (draggable != null) {
            draggable.Highlight(m_pointerCondition == PointerCondition.Active);
        }

        if (m_pointerCondition != PointerCondition.Inactive) {

            draggable = PTUIDraggable.GetDroppedDraggable();
            if (draggable != null) {
                draggable.RespondToDrop(this);
                // Disarm after one drop so the same release is never handled twice.
                m_pointerCondition = PointerCondition.Inactive;
            }

            //We do a check here to make sure that we *have* reached our target of getting or losing an object,
            //since there's no guarantee that Update() will execute every frame
            if (m_pointerCondition == PointerCondition.Deactivating) {
                m_pointerCondition = PointerCondition.Inactive;
            }
        }
    }
}
