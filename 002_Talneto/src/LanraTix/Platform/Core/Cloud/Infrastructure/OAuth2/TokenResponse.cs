/*
 * Carries an OAuth2 token reply. The snake_case private fields match the JSON keys, and each
 * property passes straight through to its field.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.OAuth2
{
    /// <summary>
    /// Serializable together with SerializeField lets Unity's serializer fill these private fields
    /// even though they are not public.
    /// </summary>
    [System.Serializable]
    public sealed class TokenResponse
    {
        [SerializeField] private string access_token;
        [SerializeField] private string id_token;
        [SerializeField] private string token_type;
        [SerializeField] private string refresh_token;
        [SerializeField] private int expires_in;

        public string AccessToken
        {
            get { return access_token; }
            set { access_token = value; }
        }

        public string IdToken
        {
            get { return id_token; }
            set { id_token = value; }
        }

        public string TokenType
        {
            get { return token_type; }
            set { token_type = value; }
        }

        public string RefreshToken
        {
            get { return refresh_token; }
            set { refresh_token = value; }
        }

        public int ExpiresIn
        {
            get { return expires_in; }
            set { expires_in = value; }
        }
    }
}
