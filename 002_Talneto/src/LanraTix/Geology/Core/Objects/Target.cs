/*
 * Links a target item to a well design through a settable reference and adds nothing beyond the
 * base item.
 */
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.Objects;

namespace Talneto.LanraTix.Geology.Core.Objects
{
    public class Target : Item, ITarget
    {
        public Target(ItemId id) : base(id)
        {
        }

        public IWellDesign WellDesign { get; set; }
    }
}
