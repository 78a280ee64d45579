using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// A presentation of a room, with its steps in order; Features holds RoomPresentation.PresentationFeatures flags.
    /// </summary>
    [System.Serializable]
    public sealed class PresentationModel
    {
        public string Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public int Features { get => features; set => features = value; }
        public PresentationStepModel[] Steps { get => steps; set => steps = value; }

        [SerializeField] private string id;
        [SerializeField] private string name;
        [SerializeField] private int features;
        [SerializeField] private PresentationStepModel[] steps;
    }
}
