namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// Body that changes the settings of a project. No field of it is read or set by the client.
    /// </summary>
    [System.Serializable]
    public sealed class ProjectSettingsModel
    {
    }
}
