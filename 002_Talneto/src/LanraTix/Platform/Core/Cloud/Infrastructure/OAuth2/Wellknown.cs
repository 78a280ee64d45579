/*
 * Holds three endpoint URLs named as in an OAuth/OpenID discovery document. The private fields
 * carry the snake_case JSON names, and the properties simply expose them.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.OAuth2
{
    public class Wellknown
    {
        [SerializeField] private string authorization_endpoint;
        [SerializeField] private string token_endpoint;
        [SerializeField] private string device_authorization_endpoint;

        public string TokenEndpoint
        {
            get=>token_endpoint;
            set=>token_endpoint=value;
        }

        public string AuthorizationEndpoint
        {
            get=>authorization_endpoint;
            set=>authorization_endpoint=value;
        }

        public string DeviceAuthorizationEndpoint
        {
            get=>device_authorization_endpoint;
            set=>device_authorization_endpoint=value;
        }
    }
}
