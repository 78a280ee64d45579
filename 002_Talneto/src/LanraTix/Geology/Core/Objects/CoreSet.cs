/*
 * Keeps an ordered list of cores for one set: AddCore links each core back to this set before
 * appending it, and GetInformation extends the base item's entries with the set name and the
 * current core count.
 */
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Platform.Core.Objects;
using System.Collections.Generic;
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Platform.Core.Graphics;

namespace Talneto.LanraTix.Geology.Core.Objects
{
    public class CoreSet : Item, ICoreSet
    {
        public List<ICore> Cores { get; } = new List<ICore>();

        public CoreSet(ItemId id) : base(id)
        {
        }

        /// <summary>
        /// Returns the same core it was given so calls can be chained; it neither checks for
        /// duplicates nor removes the core from a previous set's list.
        /// </summary>
        public ICore AddCore(ICore core)
        {
            core.CoreSet = this;
            Cores.Add(core);
            return core;
        }

        public override List<IInformationItem> GetInformation()
        {
            List<IInformationItem> items = base.GetInformation();

            items.Add(new InformationItemText
            {
                Name = "CoreSet",
                Text = Name.ToString()
            });

            items.Add(new InformationItemText
            {
                Name = "Cores",
                Text = Cores.Count.ToString()
            });

            return items;
        }

    }
}
