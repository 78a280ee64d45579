/*
 * Serializable record of a project's overview: its admins, member and story counts, 3D content and
 * files. Each property passes straight through to one private SerializeField field.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// Summary counts of a project shown on its thumbnail: admins, members, stories and content.
    /// </summary>
    [System.Serializable]
    public sealed class ProjectOverviewModel
    {
        public UserModel[] Admin { get => admin; set => admin = value; }
        public int NrOfMembers { get => nrOfMembers; set => nrOfMembers = value; }
        public int NrOf3DStories { get => nrOf3DStories; set => nrOf3DStories = value; }
        /// <summary>
        /// Content3D and Files share the ContentInfo element type but are separate arrays; which
        /// list an entry belongs to is the only thing that tells 3D content and files apart.
        /// </summary>
        public ContentInfo[] Content3D { get => content3D; set => content3D = value; }
        public ContentInfo[] Files { get => files; set => files = value; }
        /// <summary>
        /// LastViewed is kept as a string, and nothing here parses it into a date.
        /// </summary>
        public string LastViewed { get => lastViewed; set => lastViewed = value; }

        [SerializeField] private UserModel[] admin;
        [SerializeField] private int nrOfMembers;
        [SerializeField] private int nrOf3DStories;
        [SerializeField] private ContentInfo[] content3D;
        [SerializeField] private ContentInfo[] files;
        [SerializeField] private string lastViewed;
    }
}
