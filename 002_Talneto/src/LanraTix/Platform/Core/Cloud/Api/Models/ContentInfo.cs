/*
 * Pairs a content type name with a count, as a Unity-serializable object whose properties wrap
 * private fields.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class ContentInfo
    {
        public string Type { get => type; set => type = value; }
        public int Count { get => count; set => count = value; }

        [SerializeField] private string type;
        [SerializeField] private int count;
    }
}
