/*
 * Describes a license held by a user: an id, an email, a company, a user name, the License value,
 * trial and expired flags, an expiration date string and add-ons. It is a Unity-serializable
 * object with plain wrapping properties.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class LicenseModel
    {
        public string Id { get => id; set => id = value; }
        public string Email { get => email; set => email = value; }
        public License License { get => license; set => license = value; }
        public string Company { get => company; set => company = value; }
        public string UserName { get => userName; set => userName = value; }
        public bool IsTrial { get => isTrial; set => isTrial = value; }
        public string ExpirationDate { get => expirationDate; set => expirationDate = value; }
        /// <summary>
        /// IsExpired is a separate stored flag; nothing here computes it from ExpirationDate.
        /// </summary>
        public bool IsExpired { get => isExpired; set => isExpired = value; }
        public LicenseAddOn[] AddOns { get => addOns; set => addOns = value; }

        [SerializeField] private string id;
        [SerializeField] private string email;
        [SerializeField] private License license;
        [SerializeField] private string company;
        [SerializeField] private string userName;
        [SerializeField] private bool isTrial;
        [SerializeField] private string expirationDate;
        [SerializeField] private bool isExpired;
        [SerializeField] private LicenseAddOn[] addOns;
    }
}
