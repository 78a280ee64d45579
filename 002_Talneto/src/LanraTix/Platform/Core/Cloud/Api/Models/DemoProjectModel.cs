/*
 * Describes a demo project entry: an id, a name, a description, a video URL, the minimal License
 * needed for it, a disabled flag, an integer index and an expiration string.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class DemoProjectModel
    {
        public string Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public string Description { get => description; set => description = value; }
        /// <summary>
        /// Uses the same License type that LicenseModel and AssignLicenseModel hold.
        /// </summary>
        public License MinimalLicense { get => minimalLicense; set => minimalLicense = value; }
        public bool Disabled { get => disabled; set => disabled = value; }
        /// <summary>
        /// Index is stored exactly as given; this class does no sorting or validation.
        /// </summary>
        public int Index { get => index; set => index = value; }
        public string Expiration { get => expiration; set => expiration = value; }
        public string VideoUrl { get => videoUrl; set => videoUrl = value; }

        [SerializeField] private string id;
        [SerializeField] private string name;
        [SerializeField] private string description;
        [SerializeField] private License minimalLicense;
        [SerializeField] private bool disabled;
        [SerializeField] private int index;
        [SerializeField] private string expiration;
        [SerializeField] private string videoUrl;
    }
}
