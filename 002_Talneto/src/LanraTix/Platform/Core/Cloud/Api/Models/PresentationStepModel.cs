/*
 * Serializable record of one presentation step. Each public property reads and writes exactly one
 * private SerializeField field. Unity serialization stores the fields under their own names, so
 * renaming a field changes the stored key even when the property name stays the same.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// One step of a presentation; a step without Id is not yet stored.
    /// </summary>
    [System.Serializable]
    public sealed class PresentationStepModel
    {
        public string Id { get => id; set => id = value; }
        public string Title { get => title; set => title = value; }
        public string Description { get => description; set => description = value; }
        public bool IsChapter { get => isChapter; set => isChapter = value; }
        public int Index { get => index; set => index = value; }

        [SerializeField] private string id;
        [SerializeField] private string title;
        [SerializeField] private string description;
        [SerializeField] private bool isChapter;
        [SerializeField] private int index;
    }
}
