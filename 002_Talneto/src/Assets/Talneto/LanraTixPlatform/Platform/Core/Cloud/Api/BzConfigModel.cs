/*
 * Plain serializable settings model holding the API server, the XR login flow name and nested
 * Azure AD B2C sign-in parameters. The private fields carry [SerializeField], so Unity's
 * serializer reads and writes them by field name. JSON keys must match those names exactly, for
 * example "apiServer".
 */
using System;
using UnityEngine;

namespace Assets.Talneto.LanraTixPlatform.Platform.Core.Cloud.Api
{
    [Serializable]
    public sealed class BzConfigModel
    {
        [SerializeField]
        private AzureAdB2C azureAdB2C;

        [SerializeField]
        private string apiServer;

        [SerializeField]
        private string xrLoginFlow;

        /// <summary>
        /// Properties only forward to the serialized fields. The field names, not these property
        /// names, decide the serialized keys.
        /// </summary>
        public AzureAdB2C AzureAdB2C
        {
            get { return azureAdB2C; }
            set { azureAdB2C = value; }
        }

        public string ApiServer
        {
            get { return apiServer; }
            set { apiServer = value; }
        }

        public string XrLoginFlow
        {
            get { return xrLoginFlow; }
            set { xrLoginFlow = value; }
        }
    }

    /// <summary>
    /// Nested block of the settings model, serialized under the "azureAdB2C" key of BzConfigModel.
    /// </summary>
    [Serializable]
    public sealed class AzureAdB2C
    {
        [SerializeField]
        private string authority;

        [SerializeField]
        private string authorityV2;

        [SerializeField]
        private string clientId;

        [SerializeField]
        private string[] scopes;

        public string Authority
        {
            get { return authority; }
            set { authority = value; }
        }

        public string AuthorityV2
        {
            get { return authorityV2; }
            set { authorityV2 = value; }
        }

        public string ClientId
        {
            get { return clientId; }
            set { clientId = value; }
        }

        public string[] Scopes
        {
            get { return scopes; }
            set { scopes = value; }
        }
    }
}
