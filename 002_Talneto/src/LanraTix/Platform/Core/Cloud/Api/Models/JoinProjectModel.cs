/*
 * Request body for joining a project, holding only the PIN string.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class JoinProjectModel
    {
        public string Pin { get => pin; set => pin = value; }

        [SerializeField] private string pin;
    }
}
