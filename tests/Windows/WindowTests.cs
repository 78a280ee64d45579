using System.Linq;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Windows;
using Tests.Collab;
using Xunit;

namespace Tests.Windows
{
    public class WindowTests
    {
        static readonly byte[] Png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAYAAAD0In+KAAAAEUlEQVR4nGP4z8DwHwSBJAMAPfQF+zr9uSgAAAAASUVORK5CYII=");

        [Fact]
        public void AnAttachmentIsBroughtIntoTheRoomAsAWindow()
        {
            using var room = new WindowsRoom(("scan.png", "image/png", Png));
            var attachment = room.Resolve<IProjectContentService>().GetCloudItemList().Values.Single();
            var service = room.Resolve<IHoloWindowItemService>();
            CollabApp.Await(Task(service.GetAttachment(attachment.Id)));
            var windows = room.Resolve<IHoloWindowService>();
            Assert.True(CollabApp.Pump(() => windows.AllWindows().TryGetValue(attachment.Id, out var w) && w.IsLoadingContentFinished));
            var image = (Image2DContainer)windows.AllWindows()[attachment.Id].ContentContainer;
            Assert.Equal("scan.png", windows.AllWindows()[attachment.Id].Title.text);
            Assert.Equal(2, image.MainImage.sprite.texture.width);
        }

        static System.Threading.Tasks.Task<bool> Task(System.Threading.Tasks.Task t) => t.ContinueWith(_ => true);
    }
}
