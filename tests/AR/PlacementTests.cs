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
            var handler = Find<ARPlacementHandler>();
            handler.sessionOrigin.Camera.transform.rotation = Quaternion.Euler(45, 0, 0);
            var planes = handler.GetComponent<ARPlaneManager>();
            planes.AddPlane(new Vector3(0, -1, 1), Quaternion.identity, PlaneAlignment.HorizontalUp, new Vector2(4, 4));

            var floor = new Vector3(0, -1, 1);
            Until(() => (handler.indicatorHandler.transform.position - floor).magnitude < 1e-3f, "the indicator moves onto the floor");
            Assert.True(handler.placementCanvas.placementButton.gameObject.activeSelf && handler.indicatorHandler.horizontalIndicator.canvas.gameObject.activeSelf);
            handler.placementCanvas.placementButton.onClick.Invoke();
            var placement = ServiceContainer.Instance.GetService<IPlacementService>();
            Assert.True((placement.Position - new Vector3(0, -1, 1)).magnitude < 1e-4f);
            Assert.True(handler.space3D.activeSelf);
            Assert.False(planes.enabled);
            Assert.False(handler.placementCanvas.gameObject.activeSelf);
        }
    }
}
