/*
 * Pans the main camera in 2D by dragging, but only while the sketch manager on the same GameObject
 * is in no sketch mode. Touch input comes from the first touch in Update, and mouse input from the
 * right button in OnGUI. InitPan stores the world point under the pointer, Pan shifts the camera
 * so that point stays under the pointer, and EndPan stops mouse panning.
 */
using Talneto.LanraTix.Geology.AR.Sketch;
using Talneto.LanraTix.Geology.Core.Sketch;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Controls
{
    public class Pan2DController : MonoBehaviour
    {
        private SketchManager m_sketchManager;
        private Vector2 m_mouseClickPos;
        private bool m_panning;
    
        private void Start()
        {
            // Update reads this field, so a SketchManager must sit on the same GameObject.
            m_sketchManager = GetComponent<SketchManager>();
        }
    
        void Update()
        {
            if (m_sketchManager.SketchMode != SKETCHMODE.NONE) return;
            if (Input.touchCount == 0)
                return;
    
            var finger = Input.GetTouch(0);
            switch (finger.phase)
            {
                case TouchPhase.Began:
                    InitPan(finger.position);
                    break;
                case TouchPhase.Moved:
                    Pan(finger.position);
                    break;
                case TouchPhase.Ended:
                    EndPan();
                    break;
            }
        }
    
        private void OnGUI()
        {
            // Mouse panning runs only when no finger touches the screen.
            if (m_sketchManager.SketchMode != SKETCHMODE.NONE || Input.touchCount != 0 || !Event.current.isMouse)
                return;
    
            if (Input.GetKeyDown(KeyCode.Mouse1) && !m_panning)
            {
                InitPan(Input.mousePosition);
            }
    
            if (m_panning)
            {
                Pan(Input.mousePosition);
            }
    
            if (Input.GetKeyUp(KeyCode.Mouse1))
            {
                EndPan();
            }
        }
    
        private void InitPan(Vector3 position)
        {
            m_mouseClickPos = Camera.main.ScreenToWorldPoint(position);
            m_panning = true;
        }
    
        private void Pan(Vector3 position)
        {
            var difference = (Vector2) Camera.main.ScreenToWorldPoint(position) - m_mouseClickPos;
            // The anchor is never updated, because after the shift the same screen point maps back
            // onto it. Example: anchor (2,1) with the pointer now mapping to (3,1) moves the
            // camera by (-1,0).
            Camera.main.transform.position += new Vector3(-difference.x, -difference.y);
        }
    
        private void EndPan()
        {
            m_panning = false;
        }
    }
}
