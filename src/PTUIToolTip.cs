/*
 * Shows a tooltip that grows in through a scale tween. Show asks the virtual SetUpPositionAndText
 * whether to appear, then activates the object, records it as the most recent tooltip and runs the
 * tween forward. While active, Update hides the tooltip once it is no longer the most recent
 * (unless its m_dontCloseOthers is set) or on a later mouse press. Update also drives the scale
 * from the eased tween value. Fitting the size to the text happens in a coroutine three frames
 * later, which can only start while the object is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PTUIToolTip : MonoBehaviour {

    [SerializeField]
    protected DrateLinMeshPro m_text;
    [SerializeField]
    RectTransform m_rt;
    [SerializeField]
    protected bool m_onlyShowWhenNotInteractable;
    [SerializeField]
    protected bool m_showOnAwake;
    [SerializeField]
    protected bool m_dontCloseOthers;
    protected bool m_resizeHorizontally;

    private bool m_justActivated;

    private PTValueTweener m_tweener;

    private float m_xScale;
    private float m_yScale;
    private bool m_initialised;
    private bool m_mustResize;

    private const float Margin = 65;
    private const float MinTextSize = 120;

    void Awake () {
        if (!m_initialised) { Init(); }
    }

    void Init() {
        m_initialised = true;
        m_tweener = new PTValueTweener(5, false, false);
        m_rt = this.gameObject.GetComponent<RectTransform>(); //in Awake, because ShowOnAwake might be checked
        Vector3 scale = this.gameObject.transform.localScale;
        // Only the sign of the authored scale is kept, so a mirrored tooltip stays mirrored while
        // the tween drives its size entirely.
        m_xScale = Mathf.Sign(scale.x);
        m_yScale = Mathf.Sign(scale.y);
        float zRotation = Mathf.Abs(this.gameObject.transform.localRotation.eulerAngles.z);
        // A rotation of about 90 or 270 degrees selects the m_rtLeft/m_rtRight resizing branch in
        // place of resizing m_rt.
        if ((zRotation > 89 && zRotation < 91) || (zRotation > 269 && zRotation < 271)) { m_resizeHorizontally = true; }
    }

    void Start () {
		if(m_showOnAwake) { Show(false); }
	}

    public bool Show(bool buttonInteractable) {

        if (!m_initialised) { Init(); }
        // Returns true when the tooltip was not shown and false when it was.
        if (buttonInteractable && m_onlyShowWhenNotInteractable) { return true; }

        if (SetUpPositionAndText()) {
            this.gameObject.SetActive(true);
            s_last = this;
            AdjustSizeToFitText();
            UpdateScale(0);
            // Makes the next Update skip the press check, so a press in that frame does not close
            // the tooltip straight away.
            m_justActivated = true;
            m_tweener.Forward();

            return false;
        }

        return true;
    }

    void Update() {

        if (this.gameObject.activeSelf) {

            if (this != s_last && !m_dontCloseOthers) { Hide(); }
            else if (PTMouse.GetButtonDown(0) && !m_justActivated) { Hide(); }

            m_tweener.Update(true);
            float value = PTMath.EaseIn(m_tweener.GetValue());
            UpdateScale(value);

            m_justActivated = false;
        }

	    if(gameObject.activeInHierarchy && m_mustResize) {
            StartCoroutine ("DelayedAdjustSizeToFitText");
            m_mustResize = false;
        }
	}

    void UpdateScale(float scaleValue) {
        Vector3 scale = this.gameObject.transform.localScale;
        scale = new Vector3(m_xScale * scaleValue, m_yScale * scaleValue, 1);
        this.gameObject.transform.localScale = scale;
    }

    public void Hide() {
        // A fully collapsed tooltip is deactivated at once. Otherwise the tween runs backward and
        // the object stays active while Update shrinks it.
        if (m_tweener.GetValue() == 0) { m_tweener.Reset(); this.gameObject.SetActive(false); }
        else { m_tweener.Backward(); }
    }

    public virtual bool SetUpPositionAndText() {
        return true;
    }

    void AdjustSizeToFitText() {
        m_text.ForceMeshUpdate();
        m_mustResize = true;
    }

    IEnumerator DelayedAdjustSizeToFitText() {
        yield return null;
        yield return null;
        yield return null;

        //text block will have already expanded in the direction of its pivot
        //each relevant pivot is between the top and bottom (for horizontal tooltips), and between left and right (otherwise)
        //therefore, we don't need to calculate final offsets, we can just set the final value, in either direction.
        if (m_resizeHorizontally) {
            // The size is the text height plus a 65 margin, never below 120. For example, text 40
            // high gives 120, and text 100 high gives 165.
            float newSize = Mathf.Max(m_text.bounds.size.y + Margin, MinTextSize);

            Vector2 nubLeftSizeDelta = m_rtLeft.sizeDelta;
            Vector2 nubRightSizeDelta = m_rtRight.sizeDelta;
            float totalWidth = nubLeftSizeDelta.x + m_rt.sizeDelta.x + nubRightSizeDelta.x;
            // The two side pieces keep their share of the combined width. For example, with widths
            // 20, 60 and 20 and a new size of 150, each side piece becomes 0.2 × 150 = 30. m_rt
            // itself is not resized in this branch.
            float ratioLeft = nubLeftSizeDelta.x / totalWidth;
            float ratioRight = nubRightSizeDelta.x / totalWidth;
            nubLeftSizeDelta.x = ratioLeft * newSize;
            nubRightSizeDelta.x = ratioRight * newSize;

            m_rtLeft.sizeDelta = nubLeftSizeDelta;
            m_rtRight.sizeDelta = nubRightSizeDelta;
        }
        else {
            float newSize = Mathf.Max(m_text.bounds.size.y + Margin, MinTextSize);

            Vector2 sizeDelta = m_rt.sizeDelta;
            sizeDelta.y = newSize;
            m_rt.sizeDelta = sizeDelta;
        }
    }

    [SerializeField]
    RectTransform m_rtLeft;
    [SerializeField]
    RectTransform m_rtRight;

    static PTUIToolTip s_last = null;

    public GameObject GetToolTipTextGO() {
        return m_text.gameObject;
    }
}
