/*
 * A serializable surface that adds nothing to Surface except starting out grey, so all geometry
 * and mapping behaviour comes from the base class.
 */
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Platform.Core.Objects;
using System;
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Platform.Core.Graphics;

namespace Talneto.LanraTix.Geology.Core.Objects
{
    [System.Serializable]
    public class CrossSection : Surface, ICrossSection
    {
        public CrossSection(ItemId id) : base(id)
        {
            this.Color = Talneto.LanraTix.Platform.Core.Graphics.Color.GREY;
        }
    }
}
