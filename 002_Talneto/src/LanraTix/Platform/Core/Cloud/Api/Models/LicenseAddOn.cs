/*
 * Names one license add-on feature together with its description. AssignLicenseModel and
 * LicenseModel each hold an array of these.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class LicenseAddOn
    {
        public string Feature { get => feature; set => feature = value; }
        public string Description { get => description; set => description = value; }

        [SerializeField] private string feature;
        [SerializeField] private string description;
    }
}
