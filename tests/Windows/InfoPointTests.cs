using System.Linq;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.InformationPoints;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Tests.Collab;
using UnityEngine;
using Xunit;

namespace Tests.Windows
{
    public class InfoPointTests
    {
        [Fact]
        public void AnInformationPointIsPlacedWithTextAndAnAttachment()
        {
            using var room = new WindowsRoom(("outcrop.png", "image/png", System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAYAAAD0In+KAAAAEUlEQVR4nGP4z8DwHwSBJAMAPfQF+zr9uSgAAAAASUVORK5CYII=")));
            var attachment = room.Resolve<IProjectContentService>().GetCloudItemList().Values.Single();
            // What the placement tool's target handler does on a click: a point at the hit, 1200 along the owner.
            ServiceContainer.Instance.GetService<IInformationPointService>().CreateInfoPointCustomId(room.Resolve<IProjectService>().Project.ItemId, new Vector3(1, 2, 3), 1200f);
            InformationPointViewModelConnection connection = null;
            Assert.True(CollabApp.Pump(() => (connection = Object.FindObjectsOfType<InformationPointViewModelConnection>(true).FirstOrDefault())?.ViewModel != null));
            var point = connection.GetComponent<InformationPointBehaviour>();
            Assert.Equal(1200f, connection.ViewModel.Md);

            point.SetTextContent("Fault contact", true);
            Assert.True(CollabApp.Pump(() => connection.ViewModel.TextContent == "Fault contact"));
            connection.AddContent(new TimelineContentReference { ContentID = attachment.Id });
            Assert.True(CollabApp.Pump(() => connection.ViewModel.FileContent.Count == 1));
            Assert.Equal("Timeline:" + attachment.Id, connection.ViewModel.FileContent[0]);

            var references = room.Resolve<IInformationPointContentService>();
            var reference = Assert.IsType<TimelineContentReference>(references.GetReferenceFromString("Timeline:" + attachment.Id));
            Assert.Equal(attachment.Id, reference.ContentID);
            Assert.Null(references.GetReferenceFromString("Unknown:x"));
            Assert.Null(references.GetReferenceFromString("no separator"));
        }
    }
}
