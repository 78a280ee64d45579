// Stand-in for Vuplex.WebView.Web (Vuplex 3D WebView): global web view settings.
namespace Vuplex.WebView
{
    public static class Web
    {
        internal static bool IgnoreCertificateErrors;

        public static void SetIgnoreCertificateErrors(bool ignore) => IgnoreCertificateErrors = ignore;
    }
}
