/*
 * Animates the inspector's slide and the explorer's right edge with DOTween. Each call kills the
 * sequence it replaces, so only the latest request runs.
 */
using DG.Tweening;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer
{
    // The explorer's animated layout: the inspector slides out to its hidden position and back, and
    // the explorer widens by moving its right edge in.
    public partial class ProjectExplorerNonHover
    {
        private Vector3? m_inspectorPositionShown;

        private void ToggleInspector(bool open)
        {
            // The shown position is taken on the first call, before any slide, and kept for every
            // later open.
            m_inspectorPositionShown ??= m_inspectorCanvas.localPosition;
            m_inspectorOpen = open;
            m_inspectorSequence?.Kill();
            if (open) m_inspectorCanvas.gameObject.SetActive(true);

            m_inspectorSequence = DOTween.Sequence()
                .Append(m_inspectorCanvas.DOLocalMove(open ? m_inspectorPositionShown.Value : m_inspectorPositionHidden, m_inspectorHideDuration))
                .OnComplete(() => m_inspectorCanvas.gameObject.SetActive(m_inspectorOpen));
        }

        private void ExpandExplorer(bool expand)
        {
            m_explorerExpanded = expand;
            m_explorerExpandingSequence?.Kill();
            var target = expand ? m_explorerExpandPositionFromRight : m_explorerDistanceFromRight;
            m_explorerExpandingSequence = DOTween.Sequence()
                .Append(DOTween.To(() => -m_explorerScrollView.offsetMax.x, m_explorerScrollView.SetRight, target, m_inspectorHideDuration));
        }
    }
}
