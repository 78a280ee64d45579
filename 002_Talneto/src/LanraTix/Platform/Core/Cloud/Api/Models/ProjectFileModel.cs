using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// A file stored with a project: its path in the project, content type and download URL.
    /// </summary>
    [System.Serializable]
    public sealed class ProjectFileModel
    {
        public string Id { get => id; set => id = value; }
        public string Path { get => path; set => path = value; }
        public string ContentType { get => contentType; set => contentType = value; }
        public string Url { get => url; set => url = value; }

        [SerializeField] private string id;
        [SerializeField] private string path;
        [SerializeField] private string contentType;
        [SerializeField] private string url;
    }
}
