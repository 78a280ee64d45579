/*
 * Request body for creating a post: the content text and its tags, with the tags held as one
 * string rather than a list.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class CreatePostModel
    {
        public string Content { get => content; set => content = value; }
        public string Tags { get => tags; set => tags = value; }

        [SerializeField] private string content;
        [SerializeField] private string tags;
    }
}
