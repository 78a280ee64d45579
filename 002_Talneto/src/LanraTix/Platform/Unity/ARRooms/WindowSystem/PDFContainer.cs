using Paroxe.PdfRenderer;

namespace Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem
{
    /// <summary>
    /// A PDF document in a window.
    /// </summary>
    public class PDFContainer : ContentContainer
    {
        public PDFViewer PDFViewer;
    }
}
