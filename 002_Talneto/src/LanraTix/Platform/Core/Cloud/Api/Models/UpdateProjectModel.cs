namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// Body that changes a project or names the clone of a demo. No field of it is read or set by the client.
    /// </summary>
    [System.Serializable]
    public sealed class UpdateProjectModel
    {
    }
}
