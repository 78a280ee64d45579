namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// An invitation to a project. No field of it is read or set by the client.
    /// </summary>
    [System.Serializable]
    public sealed class ProjectInviteModel
    {
    }
}
