// Stand-in for UnlimitedScrollUI.ScrollerPanelSide (Unlimited Scroll UI).
namespace UnlimitedScrollUI
{
    public enum ScrollerPanelSide { NoSide, Top, Bottom, Left, Right }
}
