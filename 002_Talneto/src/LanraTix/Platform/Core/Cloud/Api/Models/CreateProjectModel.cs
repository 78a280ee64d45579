/*
 * Request body for creating a project, carrying a name, a description and a video URL as plain
 * strings in a Unity-serializable object.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class CreateProjectModel
    {
        public string Name { get => name; set => name = value; }
        public string Description { get => description; set => description = value; }
        public string VideoUrl { get => videoUrl; set => videoUrl = value; }

        [SerializeField] private string name;
        [SerializeField] private string description;
        [SerializeField] private string videoUrl;
    }
}
