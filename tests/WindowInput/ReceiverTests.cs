/*
 * Streams one input frame from a local StreamServer to a WindowInputReceiver and checks the routed
 * mouse and keyboard it drives. The receiver is configured by reflection while its object is
 * inactive, and it connects when the object is activated. It is then fed a frame with a pointer, a
 * key press and a character, and frames are pumped until the routed mouse moves. Destroying the
 * receiver's object is expected to remove its routed mouse.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Brareno.WindowInput;
using UnityEngine;
using UnityEngine.InputSystem;
using WindowInputServer;
using Xunit;

namespace Tests.WindowInput
{
    public class ReceiverTests
    {
        // The engine loop installs its own SynchronizationContext on this thread; server calls run off it.
        static void Run(Func<Task> action) => Task.Run(action).GetAwaiter().GetResult();

        [Fact]
        public void AFrameStreamedToTheReceiverMovesTheRoutedDevices()
        {
            var url = StreamTests.FreeUrl();
            var server = new StreamServer();
            Run(() => server.StartAsync(url));
            var holder = new GameObject("receiver");
            holder.SetActive(false);
            var receiver = holder.AddComponent<WindowInputReceiver>();
            // Serialized fields, set as a scene would set them before OnEnable.
            typeof(WindowInputReceiver).GetField("serverUrl", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(receiver, url);
            typeof(WindowInputReceiver).GetField("streamIndex", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(receiver, 2);
            holder.SetActive(true);
            // The stream name comes from the same index, 2, that was written into streamIndex.
            var stream = WindowInputContract.StreamNameForIndex(2);
            Run(() => StreamTests.WaitFor(() => receiver.IsConnected));
            var typed = "";
            receiver.RoutedKeyboard.onTextInput += c => typed += c;

            Run(() => server.PublishAsync(stream, "{\"payloadType\":\"WindowInputFrame\",\"payload\":{\"seq\":1,\"timestampNs\":1," +
                "\"pointer\":{\"u\":0.5,\"v\":0.25,\"buttons\":3},\"keyEvents\":[{\"key\":65,\"scancode\":0,\"action\":\"down\",\"mods\":0}]," +
                "\"charEvents\":[{\"codepoint\":97}]}}"));
            // Pumps at most 500 frames, sleeping 10 ms between them, and stops as soon as the
            // routed mouse leaves (0, 0).
            for (var frame = 0; frame < 500 && receiver.RoutedMouse.position.ReadValue() == Vector2.zero; frame++)
            {
                EngineLoop.RunFrame();
                System.Threading.Thread.Sleep(10);
            }

            // u and v scale the screen size directly: on a 1920 by 1080 screen, (0.5, 0.25) gives
            // (960, 270).
            Assert.Equal(new Vector2(Screen.width * 0.5f, Screen.height * 0.25f), receiver.RoutedMouse.position.ReadValue());
            Assert.True(receiver.RoutedMouse.leftButton.isPressed && receiver.RoutedMouse.rightButton.isPressed);
            Assert.False(receiver.RoutedMouse.middleButton.isPressed);
            Assert.True(receiver.RoutedKeyboard[Key.A].isPressed);
            Assert.Equal("a", typed);
            Assert.Equal(InputSettings.BackgroundBehavior.IgnoreFocus, InputSystem.settings.backgroundBehavior);

            // A camera tagged MainCamera is added before asking for the routed ray; with v at
            // 0.25, the ray is expected to point down and forward.
            var camera = new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
            Assert.True(receiver.TryGetRoutedRay(out _, out var direction));
            Assert.True(direction.y < 0f && direction.z > 0f);
            UnityEngine.Object.Destroy(camera.gameObject);

            UnityEngine.Object.Destroy(holder);
            EngineLoop.RunFrame();
            Assert.Null(receiver.RoutedMouse);
            Run(() => server.StopAsync());
        }
    }
}
