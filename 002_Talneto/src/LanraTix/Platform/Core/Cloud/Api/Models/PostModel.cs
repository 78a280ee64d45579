using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// A post on a project's timeline.
    /// </summary>
    [System.Serializable]
    public sealed class PostModel
    {
        public string Id { get => id; set => id = value; }

        [SerializeField] private string id;
    }
}
