namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// Body with which an administrator changes a user. No field of it is read or set by the client.
    /// </summary>
    [System.Serializable]
    public sealed class UpdateUserModel
    {
    }
}
