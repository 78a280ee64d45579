/*
 * Settings asset holding the avatar generator prefab, the resource path of the Photon user prefab,
 * and controller offsets for hand-tracked avatars per application type. The lookup returns the
 * first offset entry whose type matches. When none matches, it builds a fresh entry with all four
 * offsets set to zero.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Generating;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Platform.Unity.Settings
{
    /// <summary>
    /// Serializable, so entries of the offset list can be edited inside the AvatarSettings asset.
    /// </summary>
    [System.Serializable]
    public class AvatarHandTrackingOffsetSettings
    {
        public ApplicationType ValidApplicationType;
        public Vector3 ControllerPositionOffsetLeft;
        public Vector3 ControllerPositionOffsetRight;
        public Vector3 ControllerRotationOffsetLeft;
        public Vector3 ControllerRotationOffsetRight;
    }
    
    public class AvatarSettings : ScriptableObject
    {
        [SerializeField] private AvatarGeneratorService m_avatarGeneratorPrefab;

        /// <summary>
        /// This default path applies until the asset sets another one.
        /// </summary>
        [SerializeField] private string m_photonUserPrefabLocation = "Photon/Prefabs/GeologyPhotonUser";
        [SerializeField] private List<AvatarHandTrackingOffsetSettings> m_avatarHandTrackingOffsets;
        public AvatarGeneratorService AvatarGeneratorPrefab => m_avatarGeneratorPrefab;

        public string PhotonUserPrefabLocation => m_photonUserPrefabLocation;

        public AvatarHandTrackingOffsetSettings GetAvatarHandTrackingOffsetSettings(ApplicationType applicationType)
        {
            // When several entries share the same application type, the first one wins.
            var offsetSettings = m_avatarHandTrackingOffsets.FirstOrDefault(offsetSettings => offsetSettings.ValidApplicationType == applicationType);
            // The fallback is a new object on each call. Its ValidApplicationType keeps the enum
            // default rather than the requested type.
            if (offsetSettings == null)
                offsetSettings = new AvatarHandTrackingOffsetSettings()
                                 {
                                     ControllerPositionOffsetLeft = Vector3.zero,
                                     ControllerPositionOffsetRight = Vector3.zero,
                                     ControllerRotationOffsetLeft = Vector3.zero,
                                     ControllerRotationOffsetRight = Vector3.zero
                                 };

            return offsetSettings;
        }
    }
}
