/*
 * Imports marker-set files into TopSet items that hold tops placed on wellbores already in the
 * project. ProcessFileContent walks token rows in key order. An OBJECT MARKERSET row opens a set,
 * COLOR and UNITS rows update the open set and the unit factors, and other rows with at least
 * three tokens become tops positioned at a measured depth along a named wellbore. Sets sharing a
 * name are merged, and all collected sets are added to the project at the end.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Talneto.LanraTix.Geology.Core.Commands.Dtos;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using NaughtyAttributes;
using UnityEngine;
using Talneto.LanraTix.Platform.Core.Commands.Import;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Color = Talneto.LanraTix.Platform.Core.Graphics.Color;

namespace Talneto.LanraTix.Geology.Core.Commands.Importers.Ascii
{
    public class TopSetImportCommandFactory : ImportCommandFactory<TopSetImportCommand, TopSet>
    {
        /// <summary>
        /// Associates this command and the TopSet type with the single "marker-set" identifier.
        /// </summary>
        public TopSetImportCommandFactory() : base(new[] { "marker-set" })
        {
        }
    }

    // Marker_Set_v2
    public class TopSetImportCommand : BaseImportCommand
    {
        public TopSetImportCommand() : base("TopSetImportCommand")
        {
        }

        public override bool DoValidate()
        {
            return true;
        }

        public override bool ProcessFileContent()
        {
            List<IItem> topSets = new List<IItem>();
            TopSet topSet = null;
            WellBore wellbore = null;
            string topSetName = string.Empty;
            var keys = FileComponents.Keys;
            foreach (int key in keys)
            {
                string[] values = FileComponents[key].ToArray();
                if (values[0].Contains("OBJECT"))//Inline uses objects
                {
                    if (values[1].Contains("MARKERSET"))
                    {
                        if (topSet != null && !topSets.Contains(topSet))
                        {
                            // Adds the current set to the list when a new MARKERSET starts, unless
                            // the set is already in the list.
                            topSets.Add(topSet);
                        }

                        topSetName = GetName(values, 2);
                        // Reusing a set already collected under the same name merges repeated
                        // blocks: for blocks A, B, A the third block reuses A's object, which is
                        // already listed and is not added twice.
                        IItem existingTopSet = topSets.FirstOrDefault(x => x.Name == topSetName);
                        if (existingTopSet == null)
                        {
                            topSet = new TopSet(ItemId.NewItemId()) { Name = topSetName };
                        }
                        else
                        {
                            topSet = existingTopSet as TopSet;
                        }
                    }
                }
                else if (values[0].Contains("COLOR"))
                {
                    int r = System.Convert.ToInt32(values[1], CultureInfo.InvariantCulture);
                    int g = System.Convert.ToInt32(values[2], CultureInfo.InvariantCulture);
                    int b = System.Convert.ToInt32(values[3], CultureInfo.InvariantCulture);
                    int a = 256;
                    // Colour values are 0–255 integers scaled to 0–1, and they apply to the set
                    // that is currently open.
                    topSet.Color = new Color(r / 255f, g / 255f, b / 255f, a / 255f);
                }
                else if (values[0].Contains("CRS") || values[0].Contains("CSYSTEM") || values[0].Contains("UNKNOWN"))
                {
                    //Do nothing
                }
                else if (values[0].Contains("UNITS"))
                {
                    GetUnitFactors(values);
                }
                else if (values[0].Contains("TYPE"))
                {
                    //Do nothing
                }
                else if (values.Length >= 3)
                {
                    // Token 1 is the measured depth, scaled by the z unit factor from the latest
                    // UNITS row; the wellbore name is read from token 2 onward.
                    float md = (float)System.Convert.ToDouble(values[1], CultureInfo.InvariantCulture) * zUnitFactor;
                    string wellboreName = GetName(values, 2);
                    wellbore = Project.FindByName<WellBore>(wellboreName, true);
                    // Rows naming a wellbore that is not in the project are skipped without error,
                    // so tops are only created for wellbores imported earlier.
                    if (wellbore != null)
                    {
                        IStation station = wellbore.GetStation(md);
                        topSet.AddTop(wellbore, station.Location.x, station.Location.y, station.Location.z);
                    }
                }
            }
            // The last open set has no following MARKERSET row to push it, so it is added here
            // unless it is already in the list.
            if (topSet != null && !topSets.Contains(topSet))
            {
                topSets.Add(topSet);
            }

            Project.AddRange(topSets);

            // Returns true when at least one set was opened, even if no tops were added to it.
            return topSets.Count > 0;
        }
    }
}
