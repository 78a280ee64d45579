/*
 * Describes a license assignment: a License value, a trial flag, an expiration kept as a string,
 * and any add-ons. Each property wraps a private serialized field.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class AssignLicenseModel
    {
        public License License { get => license; set => license = value; }
        public bool IsTrial { get => isTrial; set => isTrial = value; }
        public string Expiration { get => expiration; set => expiration = value; }
        public LicenseAddOn[] AddOns { get => addOns; set => addOns = value; }

        [SerializeField] private License license;
        [SerializeField] private bool isTrial;
        [SerializeField] private string expiration;
        [SerializeField] private LicenseAddOn[] addOns;
    }
}
