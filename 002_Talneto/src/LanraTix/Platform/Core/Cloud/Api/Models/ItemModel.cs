using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// An item stored in a project; Type is its kind, e.g. "wellbore" or "seismic-volume".
    /// </summary>
    [System.Serializable]
    public sealed class ItemModel
    {
        public string Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public string Type { get => type; set => type = value; }

        [SerializeField] private string id;
        [SerializeField] private string name;
        [SerializeField] private string type;
    }
}
