using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// A member of a project, with the member type that sets what they may do.
    /// </summary>
    [System.Serializable]
    public sealed class ProjectMemberModel
    {
        public string Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public ProjectMemberType Type { get => type; set => type = value; }

        [SerializeField] private string id;
        [SerializeField] private string name;
        [SerializeField] private ProjectMemberType type;
    }
}
