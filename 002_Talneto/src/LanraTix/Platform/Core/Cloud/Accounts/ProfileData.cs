namespace Talneto.LanraTix.Platform.Core.Cloud.Accounts
{
    /// <summary>
    /// An account's profile picture, downloaded to FileName.
    /// </summary>
    public sealed class ProfileData
    {
        public ProfileData(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }
}
