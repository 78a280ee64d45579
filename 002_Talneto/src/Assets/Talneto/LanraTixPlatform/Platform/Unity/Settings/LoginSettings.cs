/*
 * Editor-configured lookup tables pair connection and sign-in result values with a message and its
 * color, plus how long such messages stay visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Core;
using Talneto.LanraTix.Platform.Core.Cloud;
using UnityEngine;

namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.Settings
{
    [Serializable]
    public class ServerConnectionCase<T> where T : Enum
    {
        public T Result;
        public string Message;
        public Color MessageColor = Color.white;
    }

    public class LoginSettings : ScriptableObject
    {
        [SerializeField]
        private float m_showMessagesSeconds = 1;
        [SerializeField]
        private List<ServerConnectionCase<ConnectResult>> m_connectionCases;
        [SerializeField]
        private List<ServerConnectionCase<SignInResult>> m_signInResultCases;

        /// <summary>
        /// Returns the first case whose Result matches, or null when the list has none. With two
        /// entries for the same value, only the earlier one is ever used.
        /// </summary>
        public ServerConnectionCase<ConnectResult> GetServerConnectionMessage(ConnectResult connectResult) => m_connectionCases.FirstOrDefault(x => x.Result == connectResult);
        
        /// <summary>
        /// Same lookup for sign-in results; unmatched values give null.
        /// </summary>
        public ServerConnectionCase<SignInResult> GetSignInConnectionMessage(SignInResult signInResult) => m_signInResultCases.FirstOrDefault(x => x.Result == signInResult);
        
        public float ShowMessagesSeconds => m_showMessagesSeconds;

    }
}
