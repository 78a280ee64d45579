/*
 * Opens a project in the viewer, places it on a floor reported at (0, -1, 1), and checks the
 * result: the placement service holds that position, the 3D space is shown, plane detection is
 * off, the placement canvas is hidden, and the multiplayer room is joined.
 */
using Talneto.LanraTix.Apps.GeologyApp.AR.Scripts;
using Talneto.LanraTix.Platform.AR.PlacementIndicator;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;
using Xunit;
using static Tests.AR.ARApp;
using Scenes = Player.Scenes;

namespace Tests.AR
{
    public class PlacementTests
    {
        [Fact]
        public void TheModelIsPlacedOnAReportedFloorAndDetectionStops()
        {
            using var app = new ARApp();
            app.OpenInViewer("Outcrop");
            var handler = PlaceOnFloor(new Vector3(0, -1, 1));
            var planes = handler.GetComponent<ARPlaneManager>();
            var placement = ServiceContainer.Instance.GetService<IPlacementService>();
            // PlaceOnFloor returns the handler, but the placed position is read back through the
            // placement service, within 1e-4.
            Assert.True((placement.Position - new Vector3(0, -1, 1)).magnitude < 1e-4f);
            Assert.True(handler.space3D.activeSelf);
            Assert.False(planes.enabled);
            Assert.False(handler.placementCanvas.gameObject.activeSelf);
            Until(() => Photon.Pun.PhotonNetwork.InRoom, "the room is joined");
        }
    }
}
