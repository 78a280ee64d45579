using System.Linq;
using Paroxe.PdfRenderer;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.PDFReader.Scripts;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Windows;
using Tests.Collab;
using UglyToad.PdfPig.Writer;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine.UI;
using Xunit;

namespace Tests.Windows
{
    public class WindowTests
    {
        static readonly byte[] Png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAYAAAD0In+KAAAAEUlEQVR4nGP4z8DwHwSBJAMAPfQF+zr9uSgAAAAASUVORK5CYII=");

        // The window of the attachment, brought in as a click on its explorer cell does and pumped until its content loaded.
        static HoloWindow Open(WindowsRoom room, string fileName)
        {
            var attachment = room.Resolve<IProjectContentService>().GetCloudItemList().Values.Single(a => a.FileName == fileName);
            CollabApp.Await(room.Resolve<IHoloWindowItemService>().GetAttachment(attachment.Id).ContinueWith(_ => true));
            var windows = room.Resolve<IHoloWindowService>();
            HoloWindow window = null;
            Assert.True(CollabApp.Pump(() => windows.AllWindows().TryGetValue(attachment.Id, out window) && window.IsLoadingContentFinished));
            return window;
        }

        [Fact]
        public void AnAttachmentIsBroughtIntoTheRoomAsAWindow()
        {
            using var room = new WindowsRoom(("scan.png", "image/png", Png));
            var window = Open(room, "scan.png");
            Assert.Equal("scan.png", window.Title.text);
            Assert.Equal(2, ((Image2DContainer)window.ContentContainer).MainImage.sprite.texture.width);
        }

        [Fact]
        public void APdfOpensInAWindowAndItsPagesAreFittedToWidthOnResize()
        {
            var builder = new PdfDocumentBuilder();
            builder.AddPage(595, 842);
            builder.AddPage(842, 595);
            using var room = new WindowsRoom(("report.pdf", "application/pdf", builder.Build()));
            var controls = Open(room, "report.pdf").ContentContainer.GetComponent<PDFControlHandler>();
            Assert.True(CollabApp.Pump(() => controls.LoadedDocument != null));
            Assert.True(controls.NeedsResizeButton);
            Assert.Equal(PDFViewer.PageFittingType.FitWidth, controls.PageFittingType);
            controls.OnResizeButtonClicked();
            Assert.True(CollabApp.Pump(() => controls.PageFittingType == PDFViewer.PageFittingType.FitPageFully));
            controls.OnPageChangeClicked(1);
            Assert.Equal(1, controls.CurrentPageIndex);
        }
    
        [Fact]
        public void FillingTheLayoutsSlotsMovesTheWindowsIntoThem()
        {
            using var room = new WindowsRoom(("a.png", "image/png", Png), ("b.png", "image/png", Png));
            var windows = new[] { Open(room, "a.png"), Open(room, "b.png") };
            var layouts = room.Resolve<IRoomLayoutService>();
            Assert.Equal("Two side by side", layouts.LayoutHelper.Name);
            CollabApp.Find<Button>("LayoutFillSlots").onClick.Invoke();
            var slots = layouts.LayoutHelper.Outlines.Select(s => s.transform.localPosition).ToArray();
            Assert.True(CollabApp.Pump(() => windows.All(w => slots.Contains(w.transform.localPosition))));
            Assert.NotEqual(windows[0].transform.localPosition, windows[1].transform.localPosition);
        }
    }
}
