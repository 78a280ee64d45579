/*
 * Forwards single-finger touch or left-mouse input to the movement service as start, move and end
 * calls with screen positions, returning whatever the service reports. Update handles touches and
 * is polled per frame, while OnGUI handles mouse events from the current GUI event. The two paths
 * share no state besides the finger id used by the touch path.
 */
using Talneto.LanraTix.Platform.Unity.Services.MovementService;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Controls
{
    public class MoveController
    {
        private readonly IMovementService m_movementService;
        /// <summary>
        /// Id of the finger that began the gesture; -1 means no finger is being tracked.
        /// </summary>
        private int m_startTouchId = -1;

        public MoveController(IMovementService movementService)
        {
            m_movementService = movementService;
        }

        /// <summary>
    /// Updates -touch- pan z control mode.
    /// </summary>
    /// <returns><c>true</c>, if input recieved, <c>false</c> otherwise.</returns>
    public bool Update()
        {
            // Zero or several touches cancel tracking. After a second finger lifts, the remaining
            // finger only counts again once a new Began arrives.
            if (Input.touchCount != 1)
            {
                m_startTouchId = -1;
                return false;
            }

            var touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                m_startTouchId = touch.fingerId;
                return m_movementService.Start(touch.position);
            }

            if (m_startTouchId != touch.fingerId)
                return false;

            switch (touch.phase)
            {
                case TouchPhase.Moved:
                    return m_movementService.Move(touch.position);
                case TouchPhase.Ended:
                    return m_movementService.End(touch.position);
            }

            // Stationary and Canceled phases report no input.
            return false;
        }

        /// <summary>
        /// On the GUI.
        /// </summary>
        /// <returns><c>true</c>, if GUID event triggered, <c>false</c> otherwise.</returns>
        public bool OnGUI()
        {
            if (Event.current.button != 0 || !Event.current.isMouse)
                return false;

            var guiProcessed = false;

            switch (Event.current.type)
            {
                case EventType.MouseDown:
                    // Input.mousePosition uses the same bottom-left pixel origin as
                    // touch.position, so both paths give the service matching coordinates.
                    guiProcessed = m_movementService.Start(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
                    break;
                case EventType.MouseDrag:
                    guiProcessed = m_movementService.Move(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
                    break;
                case EventType.MouseUp:
                    guiProcessed = m_movementService.End(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
                    break;
            }

            return guiProcessed;
        }
    }
}
