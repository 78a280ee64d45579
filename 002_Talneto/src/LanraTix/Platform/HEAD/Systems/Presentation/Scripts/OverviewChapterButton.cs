/*
 * Chapter row button that adds a collapse button and an icon whose Z rotation shows whether the
 * chapter is collapsed.
 */
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.HEAD.Systems.Presentation.Scripts
{
    public class OverviewChapterButton : OverviewStepButton
    {
        public Button collapseButton;
        public Image collapseIcon;

        public void SetCollapseToggle(bool isCollapsed)
        {
            collapseIcon.rectTransform.SetRotationZ(isCollapsed ? 0 : 180);
        }
    }
}
