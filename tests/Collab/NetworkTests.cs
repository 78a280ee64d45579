/*
 * Tests the Photon connection as the collab app drives it. The tests cover the status panel's
 * Connect and Disconnect buttons, the automatic rejoin after a dropped client, the respawn of a
 * networked window twin, and the fallback-protocol and offline switches. Each test builds a fresh
 * app and acts through UI handlers or by disconnecting PhotonNetwork.NetworkingClient with a
 * ClientTimeout cause. It then waits with Settled, so the connection service's attempt has
 * finished before any assertion reads the state.
 */
using System.Linq;
using Photon.Pun;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTix.Platform.Unity.Windows;
using TMPro;
using UnityEngine.UI;
using Xunit;
using static Tests.Collab.CollabApp;

namespace Tests.Collab
{
    public class NetworkTests
    {
        /// <summary>
        /// First throws if no Button with that name exists, and inactive buttons are searched too.
        /// </summary>
        static void Click(string button) => Find<Button>(button).onClick.Invoke();

        [Fact]
        public void TheConnectionIsShownDroppedAndRejoined()
        {
            using var app = new CollabApp();
            var status = Find<TextMeshProUGUI>("StateText");
            Assert.True(Pump(() => status.text.Contains("Success")));
            app.JoinRoom(new ProjectModel { Id = "p1", Name = "Outcrop", CanCollaborate = true });
            // The room name is kept so that the reconnect can be checked to return to the same
            // room.
            var room = PhotonNetwork.CurrentRoom.Name;

            Click("Disconnect");
            Assert.True(app.Settled(() => !PhotonNetwork.IsConnected));
            Click("Connect");
            // The wait is longer than the default, and on failure the status text becomes the
            // assertion message.
            Assert.True(app.Settled(() => PhotonNetwork.InRoom, 15000), status.text);
            Assert.Equal(room, PhotonNetwork.CurrentRoom.Name);
        }

        [Fact]
        public void ADroppedConnectionRejoinsOnlyOnceTheReconnectCountdownHasRunOut()
        {
            using var app = new CollabApp();
            app.JoinRoom(new ProjectModel { Id = "p1", Name = "Outcrop", CanCollaborate = true });
            var connection = app.Resolve<IPhotonConnectionService>();
            // A value of -1 marks a moment that has not been seen yet, so each moment is recorded
            // only once.
            float countdownEnd = -1, servicesAt = -1;
            connection.OnConnectionChange += a =>
            {
                if (a.Type != AttemptType.Reconnect) return;
                // The first Reconnect attempt's StartTime is taken as the end of the countdown.
                // For example, a StartTime of 12.0 with services reconnecting at 15.2 passes,
                // while 11.9 would fail.
                if (countdownEnd < 0) countdownEnd = a.StartTime;
                if (servicesAt < 0 && a.State == DescriptiveConnectionState.ReconnectingServices) servicesAt = UnityEngine.Time.time;
            };

            // The ClientTimeout cause makes this a dropped connection rather than a user's
            // disconnect, which is what starts the reconnect attempts.
            PhotonNetwork.NetworkingClient.Disconnect(Photon.Realtime.DisconnectCause.ClientTimeout);
            Assert.True(app.Settled(() => PhotonNetwork.InRoom && servicesAt >= 0));
            Assert.True(servicesAt >= countdownEnd, $"reconnect began at {servicesAt}, countdown ends at {countdownEnd}");
        }

        [Fact]
        public void AWindowsNetworkedTwinIsSpawnedAgainWhenTheDroppedConnectionRejoinsTheRoom()
        {
            using var room = new Tests.Windows.WindowsRoom(("scan.png", "image/png", System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAYAAAD0In+KAAAAEUlEQVR4nGP4z8DwHwSBJAMAPfQF+zr9uSgAAAAASUVORK5CYII=")));
            // Single asserts that the room holds exactly one cloud item.
            var id = room.Resolve<IProjectContentService>().GetCloudItemList().Values.Single().Id;
            // ContinueWith turns the attachment task into a Task<bool> that ends whether or not
            // the load faulted, so Await only waits for it.
            Await(room.Resolve<IHoloWindowItemService>().GetAttachment(id).ContinueWith(_ => true));
            var sync = PhotonRoom.room.PhotonSyncService;
            UnityEngine.GameObject twin = null, again = null;
            // The twin's id link is made once its sync object has run and gone.
            Assert.True(Pump(() => sync.ExistsAndIsAlive(id, out twin) && UnityEngine.Object.FindObjectsOfType<PhotonSyncTransformDataInitializer>().Length == 0));

            PhotonNetwork.NetworkingClient.Disconnect(Photon.Realtime.DisconnectCause.ClientTimeout);
            Assert.True(room.App.Settled(() => PhotonNetwork.InRoom && sync.ExistsAndIsAlive(id, out again)));
            // The old twin has been destroyed (Unity null), and the same id now maps to a fresh
            // object that carries HoloWindowInitializer.
            Assert.True(twin == null && again.GetComponent<HoloWindowInitializer>() != null);
        }

        [Fact]
        public void OfflineModeAndTheFallbackProtocolAreSwitchedAndLockedWhileAProjectIsLoaded()
        {
            using var app = new CollabApp();
            var dropdown = Find<TMP_Dropdown>("NetworkFallback");
            var fallback = app.Resolve<PhotonNetworkSettings>().FallbackProtocol;
            // The options are exactly the configured protocol and then the fallback, so value 1
            // selects the fallback.
            Assert.Equal(new[] { PhotonNetwork.PhotonServerSettings.AppSettings.Protocol.ToString(), fallback.ToString() }, dropdown.options.Select(o => o.text));
            dropdown.value = 1;
            Assert.True(app.Settled(() => PhotonNetwork.InLobby && Find<PhotonLobby>("SceneReferences").IsUsingFallback));
            Assert.Equal(fallback, PhotonNetwork.PhotonServerSettings.AppSettings.Protocol);

            Click("OfflineMode");
            Assert.True(Find<ToggleButtonHelper>("OfflineMode").IsToggledOn);
            // Offline there is no lobby: the check the panel shows fails.
            Assert.True(app.Settled(() => PhotonNetwork.OfflineMode));
            var status = Find<TextMeshProUGUI>("StateText");
            Assert.True(Pump(() => status.text.TrimEnd().EndsWith("Checking Failed")), status.text);
            Assert.True(app.Resolve<IDeviceSettingsService>().Settings.ForcePhotonOfflineMode.Value);

            // Setting Loaded directly is enough to lock both controls without opening a project.
            app.Resolve<IProjectService>().Loaded = true;
            Assert.False(dropdown.interactable || Find<ToggleButtonHelper>("OfflineMode").Interactable);
        }
    }
}
