/*
 * Draws a software mouse cursor on a screen-space overlay canvas and drives Unity UI pointer
 * events from touchpad input, but only when the controls manager reports that a virtual mouse is
 * required. Each frame, Update applies one queued state, moves the cursor from the touchpad, turns
 * a held click into a drag, animates the click scale, forwards drag events and sends enter/exit
 * events by raycasting under the cursor. EasyInputHelper click callbacks raycast at press time,
 * keep the hit handlers in m_clickObjects, dispatch down/up/click/end-drag, and queue state
 * transitions. Start publishes the component through a static field so Position, CurrentState and
 * IsAvailable can be used statically.
 */
using EasyInput.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PTVirtualCursor : MonoBehaviour {
    /// <summary>
    /// On press Down then Click are queued, and on release Up then Released; Drag is queued from
    /// Click. Unknown is the default until Start sets Released.
    /// </summary>
    public enum State {
        Unknown,
        Released,
        Up,
        Down,
        Click,
        Drag
    }

    /// <summary>
    /// Screen height at which the cursor is drawn at m_size unscaled; on a 720-pixel-high screen
    /// m_screenScale becomes 720/1080 ≈ 0.667.
    /// </summary>
    const float c_referenceScreenHeight = 1080f;

    [Tooltip("Cursor image to display on screen")]
    [SerializeField] protected Sprite m_cursor;
    [Tooltip("Horizontal cursor image to use when dragging")]
    [SerializeField] protected Sprite m_horizontalCursor;
    [Tooltip("Vertical cursor image to use when dragging")]
    [SerializeField] protected Sprite m_verticalCursor;
    [Tooltip("Cursor image to use when dragging both horizontally and vertically")]
    [SerializeField] protected Sprite m_panCursor;
    [Tooltip("Size of the cursor to display")]
    [SerializeField] protected Vector2 m_size;
    [Tooltip("Size of the cursor over time, after the click")]
    [SerializeField] protected AnimationCurve m_clickCurve;
    [Tooltip("Time taken for the click scaling")]
    [SerializeField] protected float m_clickTime;
    [Tooltip("Speed the cursor should move relative to the speed of the touchpad")]
    [SerializeField] protected AnimationCurve m_accelerationCurve = new AnimationCurve();
    [Tooltip("Scale of the touchpad to screen size. 0 if using absolute positioning")]
    [SerializeField] protected float m_touchpadScale;

    /// <summary>
    /// Screen pixels from the bottom-left corner, clamped to the screen every frame.
    /// </summary>
    Vector2 m_cursorPosition = Vector2.zero;
    /// <summary>
    /// Only recomputed while the pad reports Moved, so on other frames it keeps its previous value.
    /// </summary>
    Vector2 m_cursorDelta = Vector2.zero;
    protected Vector2 m_clickStartPosition = Vector2.zero;
    Vector2 m_previousCursorPosition = Vector2.zero;
    Vector2 m_currentSize = Vector2.one;
    /// <summary>
    /// Remaining time of the click scale animation; it sits at m_clickTime while the button is held
    /// and counts down after release.
    /// </summary>
    float m_currentClickTime = -1;
    /// <summary>
    /// Handlers found under the cursor at press time; cleared on release, so a non-empty list at
    /// the next press means no release arrived.
    /// </summary>
    List<IEventSystemHandler> m_clickObjects = new List<IEventSystemHandler>();
    /// <summary>
    /// Handlers under the cursor on the previous frame, diffed against the current raycast to send
    /// enter and exit events.
    /// </summary>
    List<IEventSystemHandler> m_pointerObjects = new List<IEventSystemHandler>();

    Image m_cursorImage;
    Image m_horizontalImage;
    Image m_verticalImage;
    Image m_panImage;

    float m_clickStartTime = 0.0f;
    List<PTScrollPanelHintLayout> m_scrollObjects;
    PointerEventData m_pointer;
    /// <summary>
    /// While true the image stays where it was at press, even though m_cursorPosition keeps moving;
    /// OnClickEnd restores the position from the image.
    /// </summary>
    bool m_isLockingMotion = false;
    float m_screenScale = 1f;

    /// <summary>
    /// FIFO with one entry applied per Update, so Down and Up are each visible through CurrentState
    /// for at least one frame.
    /// </summary>
    List<State> m_queuedStates = new List<State>();

    static PTVirtualCursor s_instance;
    static bool s_isAvailable = false;
    public static bool IsAvailable
    {
        get { return s_isAvailable; }

        set
        {
            if (s_isAvailable != value) {
                s_isAvailable = value;

                if (s_instance != null) {
                    // Changing availability re-centres the cursor; the integer division means a
                    // 1921-pixel-wide screen gives x = 960.
                    s_instance.m_cursorPosition = new Vector2(Screen.width / 2, Screen.height / 2);
                }
            }
        }
    }

    /// <summary>
    /// Returns zero when no instance exists.
    /// </summary>
    public static Vector2 Position { get { return s_instance != null ? s_instance.m_cursorPosition : Vector2.zero; } }
    public static State CurrentState { get; private set; }

    void Start() {
        // Without a virtual mouse requirement nothing is created, m_cursorImage stays null, and
        // CheckEnabled keeps IsAvailable false, so Update does no further work.
        if (PT.ControlsManager.s_instance != null && PT.ControlsManager.s_instance.InputState.VirtualMouseRequired()) {
            s_instance = this;

            Canvas canvas = gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // Sorting order 100 draws the cursor above canvases with a lower sorting order.
            canvas.sortingOrder = 100;

            GameObject imageHolder = new GameObject("[PT Virtual Cursor]");
            imageHolder.transform.parent = transform;
            m_cursorImage = imageHolder.AddComponent<Image>();
            m_cursorImage.sprite = m_cursor;

            // The drag images are children of the main image so they share its position and scale;
            // UpdateDrag switches which one is shown.
            imageHolder = new GameObject("[Horizontal]");
            imageHolder.transform.parent = m_cursorImage.transform;
            m_horizontalImage = imageHolder.AddComponent<Image>();
            m_horizontalImage.sprite = m_horizontalCursor;
            m_horizontalImage.enabled = false;

            imageHolder = new GameObject("[Vertical]");
            imageHolder.transform.parent = m_cursorImage.transform;
            m_verticalImage = imageHolder.AddComponent<Image>();
            m_verticalImage.sprite = m_verticalCursor;
            m_verticalImage.enabled = false;

            imageHolder = new GameObject("[Pan]");
            imageHolder.transform.parent = m_cursorImage.transform;
            m_panImage = imageHolder.AddComponent<Image>();
            m_panImage.sprite = m_panCursor;
            m_panImage.enabled = false;

            EasyInputHelper.On_ClickStart += new EasyInputHelper.onClickStartHandler(OnClickStart);
            EasyInputHelper.On_ClickEnd += new EasyInputHelper.onClickEndHandler(OnClickEnd);

            // One PointerEventData is reused for every event this component sends.
            m_pointer = new PointerEventData(EventSystem.current);

            CurrentState = State.Released;
            m_cursorPosition = new Vector2(Screen.width / 2, Screen.height / 2);

            // Scale up the cursor to match the scale used in PT.
            if (Screen.height != c_referenceScreenHeight) {
                m_screenScale = Screen.height / c_referenceScreenHeight;
                // Applies the screen scale immediately; with m_currentClickTime at -1 the
                // countdown is skipped and only the size is set.
                UpdateClickScale();
            }
        }
    }

    void OnDestroy() {
        EasyInputHelper.On_ClickStart -= new EasyInputHelper.onClickStartHandler(OnClickStart);
        EasyInputHelper.On_ClickEnd -= new EasyInputHelper.onClickEndHandler(OnClickEnd);
        s_instance = null;
    }

    void Update() {
        // Only the oldest queued state is applied per frame.
        if (m_queuedStates.Count > 0) {
            CurrentState = m_queuedStates[0];
            m_queuedStates.RemoveAt(0);
        }

        CheckEnabled();

        if (IsAvailable) {
            // Position runs first so drag detection and m_pointer use this frame's position;
            // UpdatePointerObjects runs last because it raycasts with the position UpdateDrag just
            // stored.
            UpdateCursorPosition();

            UpdateClickHold();
            UpdateClickScale();
            UpdateDrag();

            UpdatePointerObjects();
        }
    }

    void CheckEnabled() {
        if (m_cursorImage != null) {
            // Only toggles the active state when it differs from IsAvailable.
            if (m_cursorImage.gameObject.activeInHierarchy != IsAvailable) {
                m_cursorImage.gameObject.SetActive(IsAvailable);
            }
        } else {
            IsAvailable = false;
        }
    }

    /// <summary>
    /// Takes the difference of the absolute position, and adds it to the cursor
    /// </summary>
    void UpdateCursorPosition() {
        // A positive scale selects relative mode, which moves the cursor by pad deltas.
        if (m_touchpadScale > 0.0f) {
            Vector2 newPos = AbsoluteTouchPad.Instance.position;

            // If we are moving on the pad, move by its delta rather than the absolute position
            if (AbsoluteTouchPad.Instance.phase == TouchPhase.Moved) {
                // Vertical motion is multiplied by the width/height aspect so equal pad movement
                // covers a similar fraction of each screen axis.
                float touchPadAspect = (float)Screen.width / (float)Screen.height;
                Vector2 delta = newPos - m_previousCursorPosition;
                // The curve input is a speed per screen size; for a 10-unit x step over 0.016 s on
                // a 1920-wide screen it is 1.67 × 10 / 0.016 / 1920 ≈ 0.54, and the step becomes
                // 10 × m_touchpadScale × curve(0.54).
                m_cursorDelta = new Vector2(delta.x * m_touchpadScale * m_accelerationCurve.Evaluate(1.67f * Mathf.Abs(delta.x) / Time.unscaledDeltaTime / Screen.width),
                                            delta.y * m_touchpadScale * touchPadAspect * m_accelerationCurve.Evaluate(1.67f * Mathf.Abs(delta.y) / Time.unscaledDeltaTime / Screen.height));
                m_cursorPosition += m_cursorDelta;
            }

            // Stored every frame, including non-moving phases, so the first Moved delta is
            // measured from where the touch began rather than from an older position.
            m_previousCursorPosition = newPos;
        } else {
            m_previousCursorPosition = m_cursorPosition;
            m_cursorPosition = AbsoluteTouchPad.Instance.position;
        }

        // Clamp position in screen space
        m_cursorPosition = new Vector2(Mathf.Clamp(m_cursorPosition.x, 0.0f, (float)Screen.width), Mathf.Clamp(m_cursorPosition.y, 0.0f, (float)Screen.height));

        if (!m_isLockingMotion) {
            // Converts from bottom-left screen pixels to an offset from the screen centre, which
            // OnClickEnd reverses.
            m_cursorImage.rectTransform.localPosition = m_cursorPosition - new Vector2(Screen.width / 2, Screen.height / 2);
        }
    }

    void UpdateClickHold() {
        if (CurrentState == State.Click) {
            // If the press hit scroll hint layouts, the first one scrolls every frame while held
            // and drag detection is skipped.
            if (m_scrollObjects != null && m_scrollObjects.Count > 0) {
                PTScrollPanelHintLayout firstScroll = m_scrollObjects.First();
                if (firstScroll != null) {
                    firstScroll.Scroll();
                }
            } else {
                // The margin is 1% of screen width, squared to compare with sqrMagnitude; at 1920
                // wide that is 19.2 px, or 368.64.
                float sqrMargin = 0.01f * Screen.width;
                sqrMargin *= sqrMargin;

                float currentTime = Time.realtimeSinceStartup - m_clickStartTime;
                Vector2 posDifference = m_cursorPosition - m_clickStartPosition;

                if (currentTime > 0.3f /*seconds before we drag*/&&
                    posDifference.sqrMagnitude > sqrMargin) {
                    m_pointer.dragging = true;

                    IBeginDragHandler dragHandler = m_clickObjects.FindFirstOfType<IBeginDragHandler>();
                    if (dragHandler != null) {
                        dragHandler.OnBeginDrag(m_pointer);
                    }

                    // Queued rather than set, so CurrentState becomes Drag on a later Update.
                    m_queuedStates.Add(State.Drag);
                }
            }
        }

        if (CurrentState == State.Click || CurrentState == State.Drag) {
            // Holding the countdown at m_clickTime keeps the curve input at 0 while pressed; after
            // release it rises to 1 over m_clickTime.
            m_currentClickTime = m_clickTime;
        }
    }

    void UpdateClickScale() {
        if (m_currentClickTime >= 0) {
            // The countdown stops once it drops below zero, leaving the curve input just past 1.
            m_currentClickTime -= Time.unscaledDeltaTime;
        }

        // With m_clickTime 0.2 and 0.1 remaining, the curve is sampled at (0.2 − 0.1) / 0.2 = 0.5.
        m_currentSize = m_size * (m_screenScale * m_clickCurve.Evaluate((m_clickTime - m_currentClickTime) / m_clickTime));

        m_cursorImage.rectTransform.localScale = m_currentSize;
    }

    void UpdateDrag() {
        // Updated every frame, not just while dragging, because the hover raycast uses this
        // pointer.
        m_pointer.position = m_cursorPosition;
        m_pointer.delta = m_cursorDelta;

        if (CurrentState == State.Drag) {
            // Only the first drag handler in m_clickObjects gets OnDrag.
            IDragHandler dragHandler = m_clickObjects.FindFirstOfType<IDragHandler>();
            if (dragHandler != null) {
                m_pointer.pointerDrag = (dragHandler as Component).gameObject;
                dragHandler.OnDrag(m_pointer);
            }

            bool horizontal = false, vertical = false;
            // The cursor image shown during a drag follows the scroll axes of the first ScrollRect
            // hit: both axes show the pan image, one axis its own image, none the normal cursor.
            ScrollRect scroll = m_clickObjects.FindFirstOfType<ScrollRect>();
            if (scroll != null) {
                horizontal = scroll.horizontal;
                vertical = scroll.vertical;
            }

            if (horizontal && vertical) {
                m_panImage.enabled = true;
                m_horizontalImage.enabled = false;
                m_verticalImage.enabled = false;
                m_cursorImage.enabled = false;
            } else if (vertical) {
                m_panImage.enabled = false;
                m_horizontalImage.enabled = false;
                m_verticalImage.enabled = true;
                m_cursorImage.enabled = false;
            } else if (horizontal) {
                m_panImage.enabled = false;
                m_horizontalImage.enabled = true;
                m_verticalImage.enabled = false;
                m_cursorImage.enabled = false;
            } else {
                m_panImage.enabled = false;
                m_horizontalImage.enabled = false;
                m_verticalImage.enabled = false;
                m_cursorImage.enabled = true;
            }
        }
    }

    void UpdatePointerObjects() {
        RaycastResult hit;
        List<IEventSystemHandler> pointerObjects = RaycastPointer<IEventSystemHandler>(m_pointer, out hit);

        // Both directions compare by reference, so a handler gets an enter when it first appears
        // under the cursor and an exit when it drops out.
        foreach (IEventSystemHandler newEnter in pointerObjects.Where(p => !m_pointerObjects.Any(p2 => p2 == p))) {
            if (newEnter != null && newEnter is IPointerEnterHandler) {
                (newEnter as IPointerEnterHandler).OnPointerEnter(m_pointer);
            }
        }

        foreach (IEventSystemHandler newExit in m_pointerObjects.Where(p => !pointerObjects.Any(p2 => p2 == p))) {
            IPointerExitHandler newExitHandler = newExit as IPointerExitHandler;
            MonoBehaviour monoBehaviour = (newExitHandler as MonoBehaviour);

            if (newExitHandler != null) {
                // The MonoBehaviour null check uses Unity's overloaded comparison, so exits are
                // skipped for components that have been destroyed.
                if (monoBehaviour != null && monoBehaviour.gameObject != null && m_pointer != null) {
                    newExitHandler.OnPointerExit(m_pointer);
                }
            }
        }

        m_pointerObjects = pointerObjects;
    }

    void OnClickStart(ButtonClick button) {
        // Only left-button presses while the cursor is available start a click.
        if (IsAvailable && button.button == EasyInputHelper.MouseButtons.MB_LeftButton) {
            if (m_clickObjects.Count > 0) {
                // Finishes an unreleased press first, so its handlers get their up events and
                // Up/Released are queued before the new Down/Click.
                OnClickEnd(button);
            }

            m_pointer.position = m_cursorPosition;
            RaycastResult hit;
            List<Selectable> selectables = RaycastPointer<Selectable>(m_pointer, out hit);
            if (selectables.Count > 0) {
                // Selects the owner of the first Selectable found, in raycast result order.
                EventSystem.current.SetSelectedGameObject(selectables[0].gameObject);
            }

            m_scrollObjects = RaycastPointer<PTScrollPanelHintLayout>(m_pointer, out hit);
            // The hit written here is the last raycast result, which RaycastPointer returns.
            m_clickObjects = RaycastPointer<IEventSystemHandler>(m_pointer, out hit);
            m_pointer.pointerCurrentRaycast = hit;
            m_pointer.pointerPressRaycast = hit;

            m_pointer.dragging = false;

            IPointerDownHandler downHandler = m_clickObjects.FindFirstOfType<IPointerDownHandler>();
            // The down event is sent only if the first handler found is itself a down handler.
            if (downHandler != null && downHandler == m_clickObjects[0]) {
                downHandler.OnPointerDown(m_pointer);
            }

            m_clickStartTime = Time.realtimeSinceStartup;
            m_clickStartPosition = m_cursorPosition;

            // Pressing on a drag handler freezes the cursor image until release.
            m_isLockingMotion = m_clickObjects.FindFirstOfType<IDragHandler>() != null;

            m_queuedStates.Add(State.Down);
            m_queuedStates.Add(State.Click);
        }
    }

    void OnClickEnd(ButtonClick button) {
        m_pointer.position = m_cursorPosition;
        // Other buttons skip the handler calls but still reset motion locking and scroll objects
        // and queue Up/Released.
        if (button.button == EasyInputHelper.MouseButtons.MB_LeftButton) {

            IPointerUpHandler upHandler = m_clickObjects.FindFirstOfType<IPointerUpHandler>();
            MonoBehaviour upHandlerMB = (upHandler as MonoBehaviour);
            if (upHandler != null) {
                if (upHandlerMB != null && upHandlerMB.gameObject != null && m_pointer != null) {
                    upHandler.OnPointerUp(m_pointer);
                }
            }

            // CurrentState shows only states already dequeued, so a release before Click has been
            // applied sends neither a click nor end-drag.
            switch (CurrentState) {
                case State.Drag:
                    // End drag for all of our handlers
                    m_clickObjects.ForEachOfType((IEndDragHandler x) => { x.OnEndDrag(m_pointer); });

                    // Reset
                    m_panImage.enabled = false;
                    m_horizontalImage.enabled = false;
                    m_verticalImage.enabled = false;
                    m_cursorImage.enabled = true;
                    break;
                case State.Click:
                    IPointerClickHandler clickHandler = m_clickObjects.FindFirstOfType<IPointerClickHandler>();
                    if (clickHandler != null) {
                        clickHandler.OnPointerClick(m_pointer);
                    }
                    break;
                default:
                    break;
            }

            // Emptying the list makes the next press skip the catch-up call to OnClickEnd.
            m_clickObjects.Clear();
        }

        // Revert back to the cursor's actual position
        if (m_isLockingMotion) {
            // Snaps the cursor back to the frozen image; an image at local (100, −50) on a
            // 1920×1080 screen gives (1060, 490).
            m_cursorPosition = m_cursorImage.rectTransform.localPosition.XY() + new Vector2(Screen.width / 2, Screen.height / 2);
        }
        m_isLockingMotion = false;

        if (m_scrollObjects != null && m_scrollObjects.Count > 0) {
            m_scrollObjects.Clear();
        }

        m_queuedStates.Add(State.Up);
        m_queuedStates.Add(State.Released);
    }

    /// <summary>
    /// Collects every T on each raycast hit and its parents, in result order, and reports the last
    /// result as hit, or a default RaycastResult when nothing is hit.
    /// </summary>
    static List<T> RaycastPointer<T>(PointerEventData pointer, out RaycastResult hit) {
        List<T> returnElements = new List<T>();
        hit = new RaycastResult();
        List<RaycastResult> hits = new List<RaycastResult>();

        EventSystem.current.RaycastAll(pointer, hits);
        if (hits.Count > 0) {
            foreach (RaycastResult res in hits) {
                foreach (var component in res.gameObject.GetComponents<T>()) {
                    returnElements.Add(component);
                }

                // GetComponentInParent includes the object itself, so this usually adds a
                // component already collected; the duplicate pass removes it.
                T scrollHandler = res.gameObject.GetComponentInParent<T>();
                if (scrollHandler != null) {
                    returnElements.Add(scrollHandler);
                }

                foreach (var component in res.gameObject.GetComponentsInParent<T>()) {
                    returnElements.Add(component);
                }

                hit = res;
            }
        }

        // Remove duplicates
        var hashSet = new System.Collections.Generic.HashSet<T>();
        // HashSet.Add returns false for repeats, so later copies are removed and each element
        // keeps its first position.
        returnElements.RemoveAll(x => !hashSet.Add(x));

        return returnElements;
    }
}
