using Talneto.LanraTix.Platform.Unity.ARRooms.UIControls.Video;
using Talneto.LanraTix.Platform.Unity.Selection;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    public class ContextMenuHead_Video : ContextMenuHead_HoloWindow
    {
        public VideoControlBar ControlBar;

        protected override void SetTarget(Selectable selectable)
        {
            if (TargetSelectable != null)
                TargetSelectable.OnClickedAgain -= VideoClickedAgain;
            base.SetTarget(selectable);
            ControlBar.SetVideoPlayerHandler(TargetSelectable.GetComponentInChildren<VideoPlayerHandler>());
            // Clicking the already selected video again toggles play and pause; the handler is
            // removed when the target changes and in OnDestroy.
            TargetSelectable.OnClickedAgain += VideoClickedAgain;
        }

        protected virtual void OnDestroy()
        {
            TargetSelectable.OnClickedAgain -= VideoClickedAgain;
        }

        private void VideoClickedAgain()
        {
            ControlBar.PlayPauseClicked();
        }
    }
}
