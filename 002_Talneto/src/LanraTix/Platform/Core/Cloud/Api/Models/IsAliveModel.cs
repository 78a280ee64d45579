/*
 * Carries a service's health reply: its name, application name, version, environment and build
 * date. All are strings in a Unity-serializable object.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class IsAliveModel
    {
        public string Name { get => name; set => name = value; }
        public string ApplicationName { get => applicationName; set => applicationName = value; }
        public string Version { get => version; set => version = value; }
        public string Env { get => env; set => env = value; }
        /// <summary>
        /// BuildDate stays a string; nothing here parses it into a date.
        /// </summary>
        public string BuildDate { get => buildDate; set => buildDate = value; }

        [SerializeField] private string name;
        [SerializeField] private string applicationName;
        [SerializeField] private string version;
        [SerializeField] private string env;
        [SerializeField] private string buildDate;
    }
}
