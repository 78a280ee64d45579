using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Layouts
{
    /// <summary>
    /// A place for one window in a room layout. Its outline shows while windows are moved and is
    /// highlighted while a window hovers over it.
    /// </summary>
    public class LayoutSlot : MonoBehaviour
    {
        [SerializeField] private GameObject m_outline;
        [SerializeField] private GameObject m_hoverHighlight;

        public bool IsOccupied { get; private set; }

        public void SetContent(bool occupied) => IsOccupied = occupied;

        public void ShowOutline(bool show)
        {
            if (m_outline != null) m_outline.SetActive(show);
        }

        public void OnHover() => SetHover(true);

        public void OnHoverExit() => SetHover(false);

        public void ResetSlot()
        {
            IsOccupied = false;
            SetHover(false);
        }

        private void SetHover(bool hover)
        {
            if (m_hoverHighlight != null) m_hoverHighlight.SetActive(hover);
        }
    }
}
