/*
 * Exercises the placement handler's rules with planes added to the plane manager by hand. A wall
 * seen from a tilted camera shows neither the vertical indicator nor the place button, while a
 * floor draws the indicator onto it. The lock-Y button stops detection and shows an infinite plane
 * at the floor's height, and unlock brings detection back and hides that plane. Placing and then
 * repositioning the room restarts placement.
 */
using System.Linq;
using Talneto.LanraTix.Geology.AR.Controls;
using Talneto.LanraTix.Platform.AR.PlacementIndicator;
using UnityEngine;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;
using Xunit;
using static Tests.AR.ARApp;

namespace Tests.AR
{
    public class PlacementRulesTests
    {
        [Fact]
        public void WallsNeedLidarLockYFreezesDetectionAndRepositionStartsOver()
        {
            using var app = new ARApp();
            app.OpenInViewer("Outcrop");
            var handler = Find<ARPlacementHandler>();
            var planes = handler.GetComponent<ARPlaneManager>();
            // The camera is tilted 45 degrees about X before the wall plane is added.
            handler.sessionOrigin.Camera.transform.rotation = Quaternion.Euler(45, 0, 0);
            planes.AddPlane(new Vector3(0, -1, 3), Quaternion.Euler(-90, 0, 0), PlaneAlignment.Vertical, new Vector2(10, 10));
            // Thirty frames give the handler time to process the wall before both the indicator
            // and the place button are checked hidden.
            for (var i = 0; i < 30; i++) EngineLoop.RunFrame();
            Assert.False(handler.indicatorHandler.verticalIndicator.canvas.gameObject.activeSelf);
            Assert.False(handler.placementCanvas.placementButton.gameObject.activeSelf);

            var floor = new Vector3(0, -1, 1);
            planes.AddPlane(floor, Quaternion.identity, PlaneAlignment.HorizontalUp, new Vector2(4, 4));
            // The indicator must settle within 1e-3 of the floor plane's position.
            Until(() => (handler.indicatorHandler.transform.position - floor).magnitude < 1e-3f, "the floor is found");

            handler.lockYButton.lockButton.onClick.Invoke();
            Assert.True(handler.lockYButton.unlockButton.gameObject.activeSelf && !handler.lockYButton.lockButton.gameObject.activeSelf);
            Assert.False(planes.enabled);
            Assert.All(planes.trackables, p => Assert.False(p.gameObject.activeSelf));
            // Single fails unless exactly one active InfinitePlane exists; it must sit at the
            // floor's position.
            var infinitePlane = Object.FindObjectsOfType<Transform>().Single(t => t.name.StartsWith("InfinitePlane") && t.gameObject.activeInHierarchy);
            Assert.True((infinitePlane.position - floor).magnitude < 1e-3f);
            handler.lockYButton.unlockButton.onClick.Invoke();
            Assert.True(planes.enabled && planes.trackables.All(p => p.gameObject.activeSelf));
            Assert.False(infinitePlane.gameObject.activeSelf);

            handler.placementCanvas.placementButton.onClick.Invoke();
            Assert.True(handler.space3D.activeSelf && !handler.placementCanvas.gameObject.activeSelf);
            // Repositioning is tried only after the room is joined.
            Until(() => Photon.Pun.PhotonNetwork.InRoom, "the room is joined");
            Find<ARControlPanel>().RepositionRoom();
            Assert.False(handler.space3D.activeSelf);
            // Repositioning hides the 3D space, shows the placement canvas again and re-enables
            // plane detection.
            Assert.True(handler.placementCanvas.gameObject.activeSelf && planes.enabled);
        }
    }
}
