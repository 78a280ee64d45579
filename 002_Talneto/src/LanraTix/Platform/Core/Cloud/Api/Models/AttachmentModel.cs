/*
 * Describes a file attached to a post: its id, the owning post's id, the content type and the file
 * name. It also holds both a URL and a file path, all as strings in a Unity-serializable object.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class AttachmentModel
    {
        public string Id { get => id; set => id = value; }
        public string PostId { get => postId; set => postId = value; }
        public string ContentType { get => contentType; set => contentType = value; }
        public string FileName { get => fileName; set => fileName = value; }
        /// <summary>
        /// Url and FilePath are stored independently; nothing here keeps them in sync.
        /// </summary>
        public string Url { get => url; set => url = value; }
        public string FilePath { get => filePath; set => filePath = value; }

        [SerializeField] private string id;
        [SerializeField] private string postId;
        [SerializeField] private string contentType;
        [SerializeField] private string fileName;
        [SerializeField] private string url;
        [SerializeField] private string filePath;
    }
}
