// Stand-in for Vuplex.WebView.FocusedInputFieldType (Vuplex 3D WebView).
namespace Vuplex.WebView
{
    public enum FocusedInputFieldType { Text, IFrame, None }
}
