/*
 * Turns EasyInputHelper touch events into a screen-pixel pointer position and a touch phase.
 * OnEnable makes this component the static Instance and subscribes three handlers, and OnDestroy
 * removes them. A start event sets the phase to Began. Move events update the positions and
 * promote Stationary to Moved. An end event marks the touch released. LateUpdate then steps the
 * phase down: Began becomes Stationary after the second pass, and Moved falls back to Stationary
 * in any frame without a move event.
 */
using UnityEngine;
using EasyInput.Core;


public class AbsoluteTouchPad : TVRemoteInteraction
{
        /// <summary>
        /// Scale applied before clamping in the dead-zone mapping. With 1.5, any raw axis magnitude
        /// of about 2/3 or more lands on the screen edge.
        /// </summary>
        private const float kDeadZoneMultiplier = 1.5f;
        private float m_horizontal;
        private float m_vertical;
        private bool m_hasMoved;
        /// <summary>
        /// Counts LateUpdate passes since the touch started. Trace: the start event sets it to 0,
        /// the first LateUpdate makes it 1 (Began kept), and the second makes it 2 and switches to
        /// Stationary.
        /// </summary>
        private int m_startCount;

        private Vector2 m_touchPosition = Vector2.zero;
        private Vector2 m_touchPositionWithDeadZone = Vector2.zero;
        /// <summary>
        /// Raw position from the previous move event, or NOT_TOUCHING after an end event.
        /// isReleased reads it, so it also serves as the released flag.
        /// </summary>
        private Vector2 m_lastFrameTouch = EasyInputConstants.NOT_TOUCHING;

        private static AbsoluteTouchPad s_instance = null;

        public override Vector2 position
        {
            get { return m_touchPosition; }
        }

        public Vector2 positionWithDeadZone
        {
            get { return m_touchPositionWithDeadZone; }
        }

        public override bool isReleased()
        {
            return m_lastFrameTouch == EasyInputConstants.NOT_TOUCHING;
        }

        public static AbsoluteTouchPad Instance
        {
            get { return s_instance; }
        }

        void OnEnable()
        {
            // The most recently enabled component becomes the static Instance.
            s_instance = this;

            EasyInputHelper.On_Touch += localAxis;
            EasyInputHelper.On_TouchEnd += localAxisEnd;
            EasyInputHelper.On_TouchStart += localAxisStart;
        }

        void OnDestroy()
        {
            EasyInputHelper.On_Touch -= localAxis;
            EasyInputHelper.On_TouchEnd -= localAxisEnd;
            EasyInputHelper.On_TouchStart -= localAxisStart;
        }

        void Update()
        {
        }

        void LateUpdate()
        {
            // hack. Caching system requires at least 2 frames per phase
            if (TouchPhase.Began == phase)
            {
                // The pre-increment means Began survives exactly two LateUpdate passes before
                // turning Stationary.
                if ((++m_startCount) > 1)
                {
                    phase = TouchPhase.Stationary;
                }
            }
            // if we're in the middle of moving, but we've missed the final move and gone to stationary
            // then just drop us back here
            if (!m_hasMoved && TouchPhase.Moved == phase)
            {
                phase = TouchPhase.Stationary;
            }

            // Cleared every frame, so the Moved check above only sees move events that arrived
            // since the previous LateUpdate.
            m_hasMoved = false;
        }

        void localAxisStart(InputTouch touch)
        {
            phase = TouchPhase.Began;
            m_startCount = 0;
        }

        void localAxisEnd(InputTouch touch)
        {
            m_lastFrameTouch = EasyInputConstants.NOT_TOUCHING;
            phase = TouchPhase.Ended;
        }

        void localAxis(InputTouch touch)
        {
            // The first move after a release only records the raw position. position and
            // positionWithDeadZone keep their earlier values until a second move event arrives.
            if (m_lastFrameTouch == EasyInputConstants.NOT_TOUCHING)
            {
                m_lastFrameTouch = touch.currentTouchPosition;
                return;
            }

            Vector2 normalized = NormaliseTouchPosition(touch.currentTouchPosition);
            Vector2 normalizedWithDeadZone = NormaliseTouchPositionWithDeadZone(touch.currentTouchPosition);

            // Scales the 0..1 values to pixels. For example, normalised (0.75, 0.25) on a
            // 1920x1080 screen gives (1440, 270).
            m_touchPosition = new Vector2(normalized.x * Screen.width, normalized.y * Screen.height);
            m_touchPositionWithDeadZone = new Vector2(normalizedWithDeadZone.x * Screen.width, normalizedWithDeadZone.y * Screen.height);
            m_lastFrameTouch = touch.currentTouchPosition;

            // Only Stationary is promoted, so a touch still in its Began frames stays Began.
            if (TouchPhase.Stationary == phase)
            {
                phase = TouchPhase.Moved;
            }

            m_hasMoved = true;
        }

        private static Vector2 NormaliseTouchPosition(Vector2 touchPosition)
        {
            // First normalise within Y axis
            float hInput = touchPosition.x;
            hInput = hInput + 1f;
            hInput = Mathf.Clamp01(hInput / 2.0f);

            // Next normalise within X axis
            float yInput = touchPosition.y;
            yInput = yInput + 1f;
            yInput = Mathf.Clamp01(yInput / 2.0f);

            // The axes are swapped: output x is the inverted raw y, and output y is raw x.
            // Example: raw (0.5, -0.5) gives hInput 0.75 and yInput 0.25, so the result is (0.75,
            // 0.75).
            return new Vector2(1.0f - yInput, hInput);
        }

        private static Vector2 NormaliseTouchPositionWithDeadZone(Vector2 touchPosition)
        {
            // subtract the dead zone size from the inputs
            // then assign values to either plus or - DEAD_ZONE_SIZE

            // First normalise within Y axis
            float hInput = touchPosition.x;
            // Example: raw x 0.4 becomes 0.6 and maps to 0.8. Raw x 0.8 becomes 1.2, is clamped to
            // 1, and maps to 1.0.
            hInput *= kDeadZoneMultiplier;
            hInput = Mathf.Clamp(hInput, -1f, 1f);
            hInput = hInput + 1f;
            hInput = Mathf.Clamp01(hInput / 2.0f);

            // Next normalise within X axis
            float yInput = touchPosition.y;
            yInput *= kDeadZoneMultiplier;
            yInput = Mathf.Clamp(yInput, -1f, 1f);
            yInput = yInput + 1f;
            yInput = Mathf.Clamp01(yInput / 2.0f);

            return new Vector2(1.0f - yInput, hInput);
        }
}
