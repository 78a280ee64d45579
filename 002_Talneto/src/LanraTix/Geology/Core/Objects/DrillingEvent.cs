/*
 * An item holding one drilling event as a DrillingEventType plus an MD value; both are plain
 * settable properties with no validation.
 */
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Core.Objects;
using System;

namespace Talneto.LanraTix.Geology.Core.Objects
{
    public class DrillingEvent : Item, IDrillingEvent
    {
        public DrillingEvent(ItemId id) : base(id)
        {
        }
        public double MD { get; set; }
        public DrillingEventType Type { get; set; }
    }
}
