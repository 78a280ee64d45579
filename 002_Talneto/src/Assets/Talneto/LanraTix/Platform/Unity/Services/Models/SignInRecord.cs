using System;

namespace Assets.Talneto.LanraTix.Platform.Unity.Services.Models
{
    /// <summary>
    /// One remembered sign-in on this device, kept in the list of recent sign-ins.
    /// </summary>
    [Serializable]
    public class SignInRecord
    {
        public string ServerName { get; set; }
        public string AccountIdentifier { get; set; }
        public string AccountName { get; set; }
        public DateTime SignInDate { get; set; }
        public int SignInRecordVersion { get; set; }
    }
}
