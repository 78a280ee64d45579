/*
 * Represents a top that belongs to a top set and may be attached to a wellbore. Its information
 * list adds both names, showing "not attached" when no wellbore is set.
 */
using System.Collections.Generic;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.Objects;

namespace Talneto.LanraTix.Geology.Core.Objects
{
    public class Top : Item, ITop
    {
        public Top(ItemId id) : base(id)
        {
        }

        public ITopSet TopSet { get; set; }
        public IWellBore WellBore { get; set; }

        public override List<IInformationItem> GetInformation()
        {
            var items = base.GetInformation();
            items.Add(new InformationItemText() { Name = "Wellbore", Text = WellBore != null ? WellBore.Name.ToString() : "not attached" });
            items.Add(new InformationItemText() { Name = "Topset", Text = TopSet.Name.ToString() });

            return items;
        }
    }
}
