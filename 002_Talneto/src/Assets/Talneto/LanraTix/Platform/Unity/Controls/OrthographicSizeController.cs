/*
 * Changes the main camera's orthographic size with a two-finger pinch in Update or with the mouse
 * wheel in OnGUI, clamping the result to m_minSize..m_maxSize. The pinch path runs only while the
 * SketchManager on the same GameObject reports SKETCHMODE.NONE; the wheel path does not check
 * sketch mode.
 */
using Talneto.LanraTix.Geology.AR.Sketch;
using Talneto.LanraTix.Geology.Core.Sketch;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.Controls
{
    public class OrthographicSizeController : MonoBehaviour
    {
        private float m_minSize = 0.01f;
        private float m_maxSize = 100;
        private SketchManager m_sketchManager;

        private float m_initialFingersDistance;
        private float m_initialScale;

        void Start () 
        {
            // Update reads this reference on every frame, so a SketchManager has to sit on the
            // same GameObject.
            m_sketchManager = GetComponent<SketchManager>();
        }

        void Update ()
        {
            // While any sketch mode is active, touches are left to sketching and the camera size
            // stays as it is.
            if (m_sketchManager.SketchMode != SKETCHMODE.NONE)
                return;

            // Zoom Camera
            if (Input.touches.Length != 2)
                return;

            var finger1 = Input.touches[0];
            var finger2 = Input.touches[1];

            if (finger1.phase == TouchPhase.Began || finger2.phase == TouchPhase.Began)
            {
                // The distance and size are captured when either finger starts touching, and later
                // frames scale from this baseline instead of from the previous frame.
                m_initialFingersDistance = Vector2.Distance(finger1.position, finger2.position);
                m_initialScale = Camera.main.orthographicSize;
                return;
            }
            if (!(finger1.phase == TouchPhase.Moved || finger2.phase == TouchPhase.Moved))
                return;

            // For example, a start distance of 200 px, a start size of 5 and fingers spread to 400
            // px give a multiplier of 2, so the size becomes 2.5 and the view zooms in.
            var multiplier = Vector2.Distance(finger1.position, finger2.position) / m_initialFingersDistance;
            Camera.main.orthographicSize = Mathf.Clamp(m_initialScale / multiplier, m_minSize, m_maxSize);
        }
    
        void OnGUI()
        {
            // Zoom Camera
            if (Input.mouseScrollDelta.y == 0f)
            {
                return;
            }

            // A wheel delta of +1 adds 0.1 to the size and a delta of -1 subtracts 0.1.
            var newOrtho = Camera.main.orthographicSize + Input.mouseScrollDelta.y/10;
            Camera.main.orthographicSize = Mathf.Clamp(newOrtho, m_minSize, m_maxSize);
        }
    }
}
