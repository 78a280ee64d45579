/*
 * Asset that gives read-only access to the login and avatar system version numbers set in the
 * inspector.
 */
using UnityEngine;

namespace Talneto.LanraTixPlatform.Platform.Unity.Settings
{
    public class VersionSettings : ScriptableObject
    {
        [SerializeField]
        private int m_loginSystemVersion;
        [SerializeField]
        private int m_avatarSystemVersion;

        public int LoginSystemVersion => m_loginSystemVersion;

        public int AvatarSystemVersion => m_avatarSystemVersion;
    }
}
