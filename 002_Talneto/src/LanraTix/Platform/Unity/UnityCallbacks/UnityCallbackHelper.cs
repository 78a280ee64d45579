/*
 * Forwards Unity and Photon PUN callbacks to services that implement matching interfaces. Start
 * pulls each group of listeners from ServiceContainer once and marks the object to survive scene
 * loads. Before Start runs the lists are empty, so callbacks arriving earlier reach no one, and
 * services registered after Start are never added. Update ticks every ITicker and then polls every
 * KeyCode, sending key down and key up events to their listeners. The room join and leave
 * overrides pass players on after the base PUN handling.
 */
using System;
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Core.Services;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.UnityCallbacks
{
    public class UnityCallbackHelper : MonoBehaviourPunCallbacks
    {
        private List<IOnApplicationQuit> m_onApplicationQuits = new();
        private List<IOnKeyDown> m_onKeyDown = new();
        private List<IOnKeyUp> m_onKeyUp = new();
        private List<IOnApplicationFocus> m_onApplicationFocus = new();
        private List<ITicker> m_ticker = new();
        private List<IStandardPUNCallbacks> m_standardPUNCallbacks = new();
        /// <summary>
        /// A HashSet holds each distinct value once, so a key value that has several enum names is
        /// polled and reported only once per frame.
        /// </summary>
        private static readonly HashSet<KeyCode> s_keyCodes = new((KeyCode[])Enum.GetValues(typeof(KeyCode)));

        public void Start()
        {
            m_onApplicationQuits = ServiceContainer.Instance.GetServicesOfType<IOnApplicationQuit>();
            m_onKeyDown = ServiceContainer.Instance.GetServicesOfType<IOnKeyDown>();
            m_onKeyUp = ServiceContainer.Instance.GetServicesOfType<IOnKeyUp>();
            m_onApplicationFocus = ServiceContainer.Instance.GetServicesOfType<IOnApplicationFocus>();
            m_ticker = ServiceContainer.Instance.GetServicesOfType<ITicker>();
            m_standardPUNCallbacks = ServiceContainer.Instance.GetServicesOfType<IStandardPUNCallbacks>();

            // Without this, a scene load would destroy the object and stop all forwarding.
            DontDestroyOnLoad(gameObject);
        }

        public void OnApplicationFocus(bool isFoccused)
        {
            foreach (var onApplicationFocus in m_onApplicationFocus)
            {
                onApplicationFocus.OnApplicationFocus(isFoccused);
            }
        }

        public void OnApplicationQuit()
        {
            foreach (var onApplicationQuit in m_onApplicationQuits)
            {
                onApplicationQuit.OnApplicationQuit();
            }
        }

        public void Update()
        {
            // Tickers run before key events, so within one frame a tick never sees that frame's
            // key handlers' changes.
            foreach (var ticker in m_ticker)
            {
                ticker.Tick();
            }

            // Down and up are checked independently, so one key can raise both events in the same
            // frame.
            foreach (KeyCode key in s_keyCodes)
            {
                if (Input.GetKeyDown(key))
                {
                    foreach (var keyDown in m_onKeyDown)
                    {
                        keyDown.OnKeyDown(key);
                    }
                }

                if (Input.GetKeyUp(key))
                {
                    foreach (var keyUp in m_onKeyUp)
                    {
                        keyUp.OnKeyUp(key);
                    }
                }
            }
        }

        public override void OnPlayerLeftRoom(Player otherPlayer)
        {
            // The base PUN handling runs before any service is told of the change.
            base.OnPlayerLeftRoom(otherPlayer);

            foreach (var callbacks in m_standardPUNCallbacks)
            {
                callbacks.OnPlayerLeftRoom(otherPlayer);
            }
        }

        public override void OnPlayerEnteredRoom(Player otherPlayer)
        {
            base.OnPlayerEnteredRoom(otherPlayer);

            foreach (var callbacks in m_standardPUNCallbacks)
            {
                callbacks.OnPlayerEnteredRoom(otherPlayer);
            }
        }
    }
}
