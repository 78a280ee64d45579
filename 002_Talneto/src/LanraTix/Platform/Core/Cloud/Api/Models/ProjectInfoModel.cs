namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// A project in the server-wide project list. No field of it is read or set by the client.
    /// </summary>
    [System.Serializable]
    public sealed class ProjectInfoModel
    {
    }
}
