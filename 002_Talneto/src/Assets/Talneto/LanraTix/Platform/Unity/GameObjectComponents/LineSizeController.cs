/*
 * Sets both ends of the LineRenderer to 2% of the main camera's orthographic size on every frame,
 * so line thickness follows camera zoom; a size of 5 gives a width of 0.1.
 */
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.GameObjectComponents
{
    public class LineSizeController : MonoBehaviour
    {
        LineRenderer m_lineRenderer;

        void Awake()
        {
            m_lineRenderer = gameObject.GetComponent<LineRenderer>();
        }


        void Update()
        {
            var orthoSize = Camera.main.orthographicSize;
            var lineSize = orthoSize * 0.02f;

            m_lineRenderer.startWidth = lineSize;
            m_lineRenderer.endWidth = lineSize;
        }

    }
}
