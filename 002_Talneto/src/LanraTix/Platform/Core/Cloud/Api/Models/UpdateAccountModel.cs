namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    /// <summary>
    /// Body that changes an account. No field of it is read or set by the client.
    /// </summary>
    [System.Serializable]
    public sealed class UpdateAccountModel
    {
    }
}
