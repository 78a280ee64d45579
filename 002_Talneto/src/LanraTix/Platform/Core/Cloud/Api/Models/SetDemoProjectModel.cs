namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// Body that makes a project a demo or changes a demo. No field of it is read or set by the client.
    /// </summary>
    [System.Serializable]
    public sealed class SetDemoProjectModel
    {
    }
}
