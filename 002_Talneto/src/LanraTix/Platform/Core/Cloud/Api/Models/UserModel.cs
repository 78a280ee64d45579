using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// A user as the accounts API returns it.
    /// </summary>
    [System.Serializable]
    public sealed class UserModel
    {
        public string Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }

        [SerializeField] private string id;
        [SerializeField] private string name;
    }
}
