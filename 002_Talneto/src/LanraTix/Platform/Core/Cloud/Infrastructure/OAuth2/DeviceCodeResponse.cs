using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.OAuth2
{
    /// <summary>
    /// Holds the device-code sign-in response: what the user is shown and what the client polls
    /// with.
    /// </summary>
    public class DeviceCodeResponse
    {
        /// <summary>
        /// Field names match the JSON keys of the device authorization response, so renaming a
        /// field breaks deserialization.
        /// </summary>
        [SerializeField] private string device_code;

        /// <summary>
        /// The code the user must enter to authenticate.
        /// </summary>
        [SerializeField] private string user_code;

        /// <summary>
        /// The URL the user must navigate to with their PC or phone.
        /// </summary>
        [SerializeField] private string verification_uri;

        [SerializeField] private string message;
        /// <summary>
        /// Seconds the device code stays valid; polling after this runs out gets no token.
        /// </summary>
        [SerializeField] private int expires_in;
        /// <summary>
        /// Seconds to wait between token polls.
        /// </summary>
        [SerializeField] private int interval;

        /// <summary>
        /// 	The code to retrieve the oauth token.
        /// </summary>
        public string DeviceCode
        {
            get { return device_code; }
            set { device_code = value; }
        }

        /// <summary>
        /// 	The code the user must enter to authenticate.
        /// </summary>
        public string UserCode
        {
            get { return user_code; }
            set { user_code = value; }
        }

        /// <summary>
        /// 	The URL the user must navigate to with their PC or phone.
        /// </summary>
        public string VerificationUri
        {
            get { return verification_uri; }
            set { verification_uri = value; }
        }

        /// <summary>
        /// 	The time (in seconds) the device code is valid.
        /// </summary>
        public int ExpiresIn
        {
            get { return expires_in; }
            set { expires_in = value; }
        }

        /// <summary>
        /// 	The amounts of seconds to wait in between consecutive requests.
        /// </summary>
        public int Interval
        {
            get { return interval; }
            set { interval = value; }
        }

        /// <summary>
        /// 	The instructions on how to authenticate.
        /// </summary>
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
    }
}
