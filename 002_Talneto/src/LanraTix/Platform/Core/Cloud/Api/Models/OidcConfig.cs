/*
 * Holds OpenID Connect client settings: two authority strings, a client id, a flag for validating
 * the authority, and the requested scopes as a string array.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class OidcConfig
    {
        /// <summary>
        /// AuthorityV2 and Authority are separate fields; this class does not choose between them.
        /// </summary>
        public string AuthorityV2 { get => authorityV2; set => authorityV2 = value; }
        public string ClientId { get => clientId; set => clientId = value; }
        public string Authority { get => authority; set => authority = value; }
        public bool ValidateAuthority { get => validateAuthority; set => validateAuthority = value; }
        public string[] Scopes { get => scopes; set => scopes = value; }

        [SerializeField] private string authorityV2;
        [SerializeField] private string clientId;
        [SerializeField] private string authority;
        [SerializeField] private bool validateAuthority;
        [SerializeField] private string[] scopes;
    }
}
