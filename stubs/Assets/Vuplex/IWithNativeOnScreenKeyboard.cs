// Stand-in for Vuplex.WebView.IWithNativeOnScreenKeyboard (Vuplex 3D WebView).
namespace Vuplex.WebView
{
    public interface IWithNativeOnScreenKeyboard
    {
        void SetNativeOnScreenKeyboardEnabled(bool enabled);
    }
}
