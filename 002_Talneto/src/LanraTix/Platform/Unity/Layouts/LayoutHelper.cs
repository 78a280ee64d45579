using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Layouts
{
    /// <summary>
    /// One room layout: its window slots, whose outlines show while windows are arranged.
    /// </summary>
    public class LayoutHelper : MonoBehaviour
    {
        public string Name;
        public List<LayoutSlot> Outlines = new List<LayoutSlot>();

        /// <summary>Shows the layout briefly: its outlines appear and hide after m_showTime.</summary>
        [SerializeField] private float m_showTime = 2f;

        public void ShowOutlines() => SetOutlines(true);

        public void HideOutlines() => SetOutlines(false);

        public void ShowLayout()
        {
            ShowOutlines();
            CancelInvoke(nameof(HideOutlines));
            Invoke(nameof(HideOutlines), m_showTime);
        }

        private void SetOutlines(bool show)
        {
            foreach (var slot in Outlines)
            {
                if (slot != null) slot.ShowOutline(show);
            }
        }
    }
}
