using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// A saved room state; CommitHash is the repository commit it shows and Timestamp the server's string.
    /// </summary>
    [System.Serializable]
    public sealed class RoomStateModel
    {
        public string Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public string CommitHash { get => commitHash; set => commitHash = value; }
        public string Timestamp { get => timestamp; set => timestamp = value; }

        [SerializeField] private string id;
        [SerializeField] private string name;
        [SerializeField] private string commitHash;
        [SerializeField] private string timestamp;
    }
}
