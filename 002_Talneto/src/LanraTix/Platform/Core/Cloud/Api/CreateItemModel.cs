/*
 * Holds the type, name, hash and external id used to create an item, as a Unity-serializable
 * object whose properties wrap private fields.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api
{
    [System.Serializable]
    public sealed class CreateItemModel
    {
        public string Type { get => type; set => type = value; }
        public string Name { get => name; set => name = value; }
        public string Hash { get => hash; set => hash = value; }
        public string ExternalId { get => externalId; set => externalId = value; }

        /// <summary>
        /// Unity serializes these private fields by name.
        /// </summary>
        [SerializeField] private string type;
        [SerializeField] private string name;
        [SerializeField] private string hash;
        [SerializeField] private string externalId;
    }
}
