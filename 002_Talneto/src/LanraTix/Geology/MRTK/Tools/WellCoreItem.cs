using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Geology.MRTK.Tools
{
    /// <summary>
    /// One image of a drill core as placed on the core table. Two items are the same when they show
    /// the same image in the same format.
    /// </summary>
    public class WellCoreItem
    {
        public WellCoreItem(ICoreImage image, ICore core)
        {
            Image = image;
            Core = core;
        }

        public ICoreImage Image { get; }

        public ICore Core { get; }

        public float GetWellCoreLength() => Image.GetWellCoreLength();

        /// <summary>
        /// Diameter across, length along y.
        /// </summary>
        public Vector3 GetWellCoreSize() => new Vector3(Image.Diameter, GetWellCoreLength(), Image.Diameter);

        public bool IsEqualTo(WellCoreItem other) =>
            other != null && other.Image.ItemId == Image.ItemId && other.Image.Format == Image.Format;
    }
}
