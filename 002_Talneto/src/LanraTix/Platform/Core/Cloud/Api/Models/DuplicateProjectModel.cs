/*
 * Request body for duplicating a project: the copy's name and description, plus three independent
 * flags choosing whether members, the timeline and presentations are copied.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class DuplicateProjectModel
    {
        public string Name { get => name; set => name = value; }
        public string Description { get => description; set => description = value; }
        public bool CopyMembers { get => copyMembers; set => copyMembers = value; }
        public bool CopyTimeline { get => copyTimeline; set => copyTimeline = value; }
        public bool CopyPresentations { get => copyPresentations; set => copyPresentations = value; }

        [SerializeField] private string name;
        [SerializeField] private string description;
        /// <summary>
        /// Each bool field defaults to false when it is left unset.
        /// </summary>
        [SerializeField] private bool copyMembers;
        [SerializeField] private bool copyTimeline;
        [SerializeField] private bool copyPresentations;
    }
}
