/*
 * Serializable pair of counts, total projects and demos, each property reading and writing one
 * SerializeField field.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// Project counts of the signed-in user.
    /// </summary>
    [System.Serializable]
    public sealed class ProjectStats
    {
        public int TotalNrOfProjects { get => totalNrOfProjects; set => totalNrOfProjects = value; }
        public int NrOfDemos { get => nrOfDemos; set => nrOfDemos = value; }

        [SerializeField] private int totalNrOfProjects;
        [SerializeField] private int nrOfDemos;
    }
}
