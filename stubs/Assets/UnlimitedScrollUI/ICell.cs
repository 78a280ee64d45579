// Stand-in for UnlimitedScrollUI.ICell (Unlimited Scroll UI): a cell told when it is shown or hidden.
namespace UnlimitedScrollUI
{
    public interface ICell
    {
        void OnBecomeVisible(ScrollerPanelSide side);
        void OnBecomeInvisible(ScrollerPanelSide side);
    }
}
