using System;
using System.Linq;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;

namespace Talneto.LanraTix.Platform.Core.Cloud.Accounts
{
    /// <summary>
    /// The signed-in user's licence. Original is the licence the server holds; Type is what is in
    /// force, Explorer once it has expired.
    /// </summary>
    public sealed class License
    {
        private readonly LicenseAddOn[] m_addOns;

        public License(LicenseModel model)
        {
            Original = (LicenseType)(int)model.License;
            IsExpired = model.IsExpired;
            m_addOns = model.AddOns ?? Array.Empty<LicenseAddOn>();
        }

        public LicenseType Original { get; }
        public bool IsExpired { get; }
        public LicenseType Type => IsExpired ? LicenseType.Explorer : Original;

        public bool HasFeature(LicenseFeature feature)
        {
            return m_addOns.Any(a => string.Equals(a.Feature, feature.ToString(), StringComparison.OrdinalIgnoreCase));
        }
    }
}
