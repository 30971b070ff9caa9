/*
 * Snaps a ScrollRect to one of the grid layout's children after a drag. OnDrag clears the target
 * and the selection, and records the nearest child as the start index. DragEnd picks a target
 * child from the normalized position and the scroll velocity on the active axis, then selects that
 * child through the base class.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTUIScrollRectSnapper : UIScrollRectFocus {

    [SerializeField] GridLayoutGroup m_gridLayout;
    [SerializeField] float m_minimumSpeed;

    int m_targetIndex;
    int m_startIndex;

    protected override void Awake() {
        base.Awake();
        m_targetIndex = -1;
        m_startIndex = -1;
    }

    public void DragEnd() {
        if (m_scrollRect.horizontal) {
            m_targetIndex = DetermineTargetSnapIndex(m_scrollRect.horizontalNormalizedPosition, m_scrollRect.velocity.x);
        } else {
            m_targetIndex = DetermineTargetSnapIndex(m_scrollRect.verticalNormalizedPosition, m_scrollRect.velocity.y);
        }

        print("Target: " + m_targetIndex);
        GameObject targetSelection = m_gridLayout.gameObject.transform.GetChild(m_targetIndex).gameObject;
        SetSelectedItem(targetSelection, false);
    }

    public void OnDrag() {
        m_targetIndex = -1;
        if (m_scrollRect.horizontal) {
            m_startIndex = FindNearestSnapIndex(m_scrollRect.horizontalNormalizedPosition);
        } else {
            m_startIndex = FindNearestSnapIndex(m_scrollRect.verticalNormalizedPosition);
        }
        SetSelectedItem(null, false);
    }

    int FindNearestSnapIndex(float normalisedPosition) {
        float childCount = m_gridLayout.gameObject.transform.childCount;
        // Adding half a slot before truncating rounds to the nearest slot. For example, with 4
        // children, 0.4 becomes 0.525, and 0.525 × 4 gives index 2.
        normalisedPosition += 0.5f / childCount;
        return Mathf.Min((int)(childCount - 1), (int)(normalisedPosition * childCount));
    }

    int DetermineTargetSnapIndex(float normalisedPosition, float speed) {
        
        int childCount = m_gridLayout.gameObject.transform.childCount;
        if (childCount < 2) { return 0; }
        // Here slots are spaced 1/(n-1) apart, so index 0 sits at 0 and the last index at 1. For
        // example, with 5 children, 0.6 + 0.125 = 0.725, and 0.725 × 4 gives index 2.
        normalisedPosition += 0.5f / (childCount - 1);
        int targetIndex = Mathf.Min(childCount-1, (int)(normalisedPosition * (childCount - 1)));
        float nominalPositionOfTargetIndex = targetIndex / (float)(childCount - 1);

        // If the raw position lies past the rounded slot, a speed below -m_minimumSpeed moves the
        // target one slot further on. Otherwise, a speed above m_minimumSpeed moves it one slot
        // back. The result is clamped to the valid range in both cases.
        if (normalisedPosition - 0.5f / (childCount - 1) > nominalPositionOfTargetIndex) {
            if (speed < -m_minimumSpeed) {
                targetIndex++;
                if (targetIndex >= childCount) { targetIndex = childCount - 1; }
                if (targetIndex == m_startIndex + 100) { targetIndex = m_startIndex; }
            }
        }
        else {
            if (speed > m_minimumSpeed) {
                targetIndex--;
                if (targetIndex < 0) { targetIndex = 0; }
                if (targetIndex == m_startIndex + 100) { targetIndex = m_startIndex; }
            }
        }
        
        return targetIndex;
    }
}
