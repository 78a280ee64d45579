// Stand-in for the Paroxe.PDFRenderer namespace (PDF Renderer's other spelling), imported but not used by the code.
namespace Paroxe.PDFRenderer
{
    internal static class PDFRendererNamespace { }
}
