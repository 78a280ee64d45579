/*
 * Holds an OAuth2 error reply. The private fields use the wire names for Unity serialization, and
 * the public properties only read and write them; ErrorCode, for example, maps to the error_Codes
 * array.
 */
using System;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.OAuth2
{
    [Serializable]
    public sealed class ErrorResponse
    {
        [SerializeField] private string error;
        [SerializeField] private long[] error_Codes;
        [SerializeField] private string error_description;
        [SerializeField] private string timestamp;

        public string Error
        {
            get { return error; }
            set { error = value; }
        }

        public string ErrorDescription
        {
            get { return error_description; }
            set { error_description = value; }
        }

        public long[] ErrorCode
        {
            get { return error_Codes; }
            set { error_Codes = value; }
        }

        public string Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }
    }
}
