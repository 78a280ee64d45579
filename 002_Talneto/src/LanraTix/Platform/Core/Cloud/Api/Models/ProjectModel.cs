/*
 * Serializable record of one project. Each public property passes straight through to one private
 * SerializeField field and does no checks or conversion. The project's type, state, flags,
 * notification count and participant list are carried exactly as they were set or read.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// A project as the projects API returns it. LastViewedTime and Start are left as the server's strings.
    /// </summary>
    [System.Serializable]
    public sealed class ProjectModel
    {
        public string Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public string Description { get => description; set => description = value; }
        public ProjectType ProjectType { get => projectType; set => projectType = value; }
        public ProjectState State { get => state; set => state = value; }
        public bool IsDemo { get => isDemo; set => isDemo = value; }
        public bool CanCollaborate { get => canCollaborate; set => canCollaborate = value; }
        public bool IsPrivate { get => isPrivate; set => isPrivate = value; }
        public bool IsPcvrOnly { get => isPcvrOnly; set => isPcvrOnly = value; }
        public string LastViewedTime { get => lastViewedTime; set => lastViewedTime = value; }
        public string Start { get => start; set => start = value; }
        public int NrOfNotifications { get => nrOfNotifications; set => nrOfNotifications = value; }
        public ProjectMemberModel[] Participants { get => participants; set => participants = value; }

        /// <summary>
        /// Serialization uses these field names, not the property names, so a renamed field no
        /// longer matches data stored under the old name.
        /// </summary>
        [SerializeField] private string id;
        [SerializeField] private string name;
        [SerializeField] private string description;
        /// <summary>
        /// ProjectType and ProjectState are enums, and Unity serialization stores enum fields by
        /// their numeric value. Reordering or inserting enum members therefore changes what already
        /// stored values mean.
        /// </summary>
        [SerializeField] private ProjectType projectType;
        [SerializeField] private ProjectState state;
        [SerializeField] private bool isDemo;
        [SerializeField] private bool canCollaborate;
        [SerializeField] private bool isPrivate;
        [SerializeField] private bool isPcvrOnly;
        [SerializeField] private string lastViewedTime;
        [SerializeField] private string start;
        [SerializeField] private int nrOfNotifications;
        /// <summary>
        /// Participants is a plain array held by reference; the getter hands out the same array, so
        /// changes to its elements are visible through this model.
        /// </summary>
        [SerializeField] private ProjectMemberModel[] participants;
    }
}
