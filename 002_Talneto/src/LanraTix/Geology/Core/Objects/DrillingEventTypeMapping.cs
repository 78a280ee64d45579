/*
 * Maps each DrillingEventType to a display name and an RGB colour through two parallel switches,
 * and supplies fixed event lists for two well names. GetName and GetColor must stay in step: a
 * type added to the enum without a case in each falls to the default text and the default colour.
 * GetEvents selects a list by exact well name and builds new DrillingEvent items on every call.
 */
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.Graphics;
using System.Collections.Generic;

namespace Talneto.LanraTix.Geology.Core.Objects
{
    /// <summary>
    /// Stateless helper; every method is static and builds its result fresh, so nothing is shared
    /// between calls.
    /// </summary>
    public static class DrillingEventTypeMapping
    {
        /// <summary>
        /// Returns a human-readable label; abbreviations such as FIT, LOT and LCI come back
        /// unchanged, while multi-word members get spaces inserted.
        /// </summary>
        public static string GetName(DrillingEventType type)
        {
            switch (type)
            {
                case DrillingEventType.Reaming:
                    return "Reaming";
                case DrillingEventType.HighCuttingLoad:
                    return "High Cutting Load";
                case DrillingEventType.TightHole:
                    return "Tight Hole";
                case DrillingEventType.StuckPipe:
                    return "Stuck Pipe";
                case DrillingEventType.FIT:
                    return "FIT";
                case DrillingEventType.LOT:
                    return "LOT";
                case DrillingEventType.Gains:
                    return "Gains";
                case DrillingEventType.PackOff:
                    return "Pack Off";
                case DrillingEventType.LossesBalooning:
                    return "Losses or Balooning";
                case DrillingEventType.LCI:
                    return "LCI";
                // Reached for any value without a case, including integers cast to the enum that
                // name no member.
                default:
                    return "Unknown event"; 
            }
        }
        /// <summary>
        /// Each case builds a new Color from red, green and blue components; C# has no octal
        /// literals, so leading zeros as in 007 are plain decimal and 007 is 7.
        /// </summary>
        public static Color GetColor(DrillingEventType type)
        {
            switch (type)
            {
                case DrillingEventType.Reaming:
                    return new Color(255, 0, 255);
                case DrillingEventType.HighCuttingLoad:
                    return new Color(000, 191, 128);
                case DrillingEventType.TightHole:
                    return new Color(000, 000, 128);
                case DrillingEventType.StuckPipe:
                    return new Color(255, 007, 007);
                case DrillingEventType.FIT:
                    return new Color(255, 153, 000);
                case DrillingEventType.LOT:
                    return new Color(128, 000, 000);
                case DrillingEventType.Gains:
                    return new Color(000, 000, 255);
                case DrillingEventType.PackOff:
                    return new Color(255, 000, 000);
                case DrillingEventType.LossesBalooning:
                    return new Color(000, 185, 185);
                case DrillingEventType.LCI:
                    return new Color(000, 234, 234);
                // Fallback with equal red, green and blue for any value that has no case.
                default:
                    return new Color(192, 192, 192);
            }
        }

        /// <summary>
        /// Matches the well name by exact, case-sensitive string equality; any other name, or null,
        /// yields null rather than an empty list, so callers must check before iterating.
        /// </summary>
        public static List<IDrillingEvent> GetEvents(string wellName)
        {
            if (wellName == "Well_Plan") return GetTestEvents1();
            if (wellName == "RealTime Well") return GetTestEvents2();
            return null;
        }

        /// <summary>
        /// Ten events, one for each type that has a case in GetName, placed at MD 300 to 2100 in
        /// steps of 200 and already sorted by MD.
        /// </summary>
        private static List<IDrillingEvent> GetTestEvents1()
        {
            // ItemId.NewItemId runs for every element, so each call returns new objects with new
            // ids; the list is not cached.
            return new List<IDrillingEvent>()
            {
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 300.0, Type = DrillingEventType.LCI},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 500.0, Type = DrillingEventType.Reaming},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 700.0, Type = DrillingEventType.HighCuttingLoad},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 900.0, Type = DrillingEventType.TightHole},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 1100.0, Type = DrillingEventType.StuckPipe},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 1300.0, Type = DrillingEventType.FIT},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 1500.0, Type = DrillingEventType.LOT},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 1700.0, Type = DrillingEventType.Gains},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 1900.0, Type = DrillingEventType.PackOff},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 2100.0, Type = DrillingEventType.LossesBalooning}
            };
        }

        /// <summary>
        /// Fourteen events in ascending MD order from 1300 to 4448, with repeated types and uneven
        /// spacing, for example Gains at 2790, 3100 and 3142.
        /// </summary>
        private static List<IDrillingEvent> GetTestEvents2()
        {
            return new List<IDrillingEvent>()
            {
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 1300.0, Type = DrillingEventType.TightHole},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 2500.0, Type = DrillingEventType.TightHole},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 2790.0, Type = DrillingEventType.Gains},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 2870.0, Type = DrillingEventType.TightHole},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 3100.0, Type = DrillingEventType.Gains},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 3142.0, Type = DrillingEventType.Gains},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 3280.0, Type = DrillingEventType.LossesBalooning},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 3580.0, Type = DrillingEventType.TightHole},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 3710.0, Type = DrillingEventType.StuckPipe},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 4000.0, Type = DrillingEventType.TightHole},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 4200.0, Type = DrillingEventType.LossesBalooning},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 4350.0, Type = DrillingEventType.LossesBalooning},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 4402.0, Type = DrillingEventType.PackOff},
                new DrillingEvent(Platform.Core.Objects.ItemId.NewItemId()) {MD = 4448.0, Type = DrillingEventType.PackOff}
            };
        }
    }
}
