/*
 * Carries a user account record: identity, a deactivation flag, contact and company details, roles
 * and a registration date. It is a Unity-serializable object. UserManagementApi returns it from
 * its list, lookup, update and enable calls. Each property is a plain get/set over a private
 * serialized field.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class AccountModel
    {
        public string Id { get => id; set => id = value; }
        public bool Deactivated { get => deactivated; set => deactivated = value; }
        public string Name { get => name; set => name = value; }
        public string Email { get => email; set => email = value; }
        public string Company { get => company; set => company = value; }
        public string JobTitle { get => jobTitle; set => jobTitle = value; }
        /// <summary>
        /// Roles is an array, while RolesDescription is a separate single string; neither is
        /// derived from the other here.
        /// </summary>
        public string[] Roles { get => roles; set => roles = value; }
        public string RolesDescription { get => rolesDescription; set => rolesDescription = value; }
        public string Country { get => country; set => country = value; }
        /// <summary>
        /// The registration date is kept as a raw string; nothing here parses it.
        /// </summary>
        public string RegistrationDate { get => registrationDate; set => registrationDate = value; }

        [SerializeField] private string id;
        [SerializeField] private bool deactivated;
        [SerializeField] private string name;
        [SerializeField] private string email;
        [SerializeField] private string company;
        [SerializeField] private string jobTitle;
        [SerializeField] private string[] roles;
        [SerializeField] private string rolesDescription;
        [SerializeField] private string country;
        [SerializeField] private string registrationDate;
    }
}
