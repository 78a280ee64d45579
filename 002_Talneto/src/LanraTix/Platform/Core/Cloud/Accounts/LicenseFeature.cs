namespace Talneto.LanraTix.Platform.Core.Cloud.Accounts
{
    /// <summary>
    /// A feature a licence unlocks through an add-on, named as LicenseAddOn.Feature names it.
    /// </summary>
    public enum LicenseFeature
    {
        Igloo
    }
}
