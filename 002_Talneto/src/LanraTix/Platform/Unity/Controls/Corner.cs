namespace Talneto.LanraTix.Platform.Unity.Controls
{
    // Is the position of the viewmodel in the hierarchy, related to the containing viewmodel...
    // I.E. this is a local position and not a world position
    public enum Corner
    {
        Undefined = 0,
        RightTop = 1,
        LeftTop = 2
    }
}
