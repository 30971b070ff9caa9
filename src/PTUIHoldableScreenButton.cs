/*
 * A button that must be held down. While it is pressed, a hold amount rises at ExpiryRate per
 * second; when it reaches 1 the button expires, fires onExpired and plays ExpirySound. If it is
 * released early, the amount falls at RevertRate per second. OnPointerDown restarts the cycle, and
 * Update advances it every frame and mirrors it to FillImage. OnPointerClick forwards the click to
 * the base button only while the button has not expired. EnableHoldableAction(false) holds the
 * amount at zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[AddComponentMenu("UI/PTUIHoldableScreenButton", 30)]
public class PTUIHoldableScreenButton : PTUIScreenButton {

    public PTAudio.EUIButtonAudio StartSound;
    public PTAudio.EUIButtonAudio CancelSound = PTAudio.EUIButtonAudio.Denied;
    public PTAudio.EUIButtonAudio ExpirySound = PTAudio.EUIButtonAudio.Select;
    public float ExpiryRate;
    public float RevertRate;

    public Image FillImage;

    public Button.ButtonClickedEvent onExpireStarted;       //use when you need to test if the expiring process has started, such as when checking if you can throw an object or not
    public Button.ButtonClickedEvent onExpired;

    protected float m_holdDuration;
    protected bool m_expired;
    protected bool m_holdableActionEnabled;
    protected bool m_expiring;

    void Awake() {
        m_holdDuration = 0;
        m_holdableActionEnabled = true;
        m_expiring = false;
        base.Awake();
    }

    void Update() {
        if (m_holdableActionEnabled) {

            if (m_expired) {
                SetHoldAmount(1); //cap at 100%
            } else {
                if (IsPressed()) {

                    // onExpireStarted fires once per press, on the first pressed frame, because
                    // m_expiring stays true until release or the next press.
                    if (!m_expiring) {
                        m_expiring = true;
                        if (onExpireStarted != null) { onExpireStarted.Invoke(); }
                    }

                    // For example, with ExpiryRate 0.5 a press must last 2 seconds to go from 0 to
                    // 1.
                    m_holdDuration += ExpiryRate * Time.deltaTime;
                    if (m_holdDuration >= 1) { 
                        m_holdDuration = 1;
                        m_expired = true;
                        if (onExpired != null) { onExpired.Invoke(); }
                        PlaySound(ExpirySound);
                    }
                } else {
                    m_expiring = false;
                    if (m_holdDuration > 0) {
                        m_holdDuration -= RevertRate * Time.deltaTime;
                        // An undershoot is clamped to zero, and CancelSound plays only on the
                        // frame the draining amount crosses zero.
                        if (m_holdDuration < 0) { m_holdDuration = 0; PlaySound(CancelSound); }
                    }
                }
                SetHoldAmount(m_holdDuration);
            }
        } else {
            m_expiring = false;
            m_holdDuration = 0;
            SetHoldAmount(0);
        }
    }

    public override void OnPointerClick(PointerEventData eventData) {
        if (!m_expired) { //if you get here, and not expired, your hold duration is not enough and your lift is not acceptable
            base.OnPointerClick(eventData);
        }
    }

    public override void OnPointerDown(PointerEventData eventData) {

        if (eventData.button != PointerEventData.InputButton.Left) { return; } //ignore the downpress unless it's a left button, we only use that

        if (IsClickDenied()) { 
            return;
        }

        m_expired = false;
        m_holdDuration = 0;
        m_expiring = false;
        base.OnPointerDown(eventData);
        PlaySound(StartSound);
    }

    public virtual void SetHoldAmount(float hold) {
        if (FillImage != null) { FillImage.fillAmount = hold; }
    }

    /// <summary>
    /// A nonzero rate replaces ExpiryRate, while the default 0 keeps the current rate. The visual
    /// state is forced back to Normal instantly.
    /// </summary>
    public void Reset(float rate = 0) {
        if (rate != 0) { ExpiryRate = rate; }
        SetHoldAmount(0);
        m_holdDuration = 0;
        m_expired = false;
        m_expiring = false;
        DoStateTransition(SelectionState.Normal, true);
    }

    public void EnableHoldableAction(bool on) {
        m_holdableActionEnabled = on;
    }

    public float GetHoldAmount() {
        return m_holdDuration;
    }
}
