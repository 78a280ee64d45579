using System;

namespace Assets.Talneto.LanraTix.Platform.Unity.Services.Models
{
    /// <summary>
    /// The server, user and project of the last session, stored to reopen it at start-up.
    /// </summary>
    [Serializable]
    public class UserSessionDetails
    {
        public string Server { get; set; }
        public string User { get; set; }
        public string Project { get; set; }
    }
}
