/*
 * Attaches well designs, read from an ASCII well design report, to wellbores that already exist in
 * the project. ProcessFileContent walks token rows in key order. A report header row opens a
 * design, the following Name: row binds it to a wellbore found by name, and later rows add unit
 * factors, colour and targets until the next header. Each target is added both to its WellDesign
 * and to the project. After the loop, every design is assigned to its wellbore and those wellbores
 * are refreshed.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Talneto.LanraTix.Geology.Core.Objects;
using NaughtyAttributes;
using UnityEngine;
using Talneto.LanraTix.Platform.Core.Commands.Import;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Core.Objects;
using Color = Talneto.LanraTix.Platform.Core.Graphics.Color;

namespace Talneto.LanraTix.Geology.Core.Commands.Importers.Ascii
{
    public class WellDesignImportCommandFactory : ImportCommandFactory<WellDesignImportCommand, WellDesign>
    {
        /// <summary>
        /// Associates this command and the WellDesign type with the "well-design" identifier.
        /// </summary>
        public WellDesignImportCommandFactory() : base(new[] { "well-design" })
        {
        }
    }

    public class WellDesignImportCommand : BaseImportCommand
    {
        public WellDesignImportCommand() : base("WellDesignImportCommand")
        {
        }

        public override bool DoValidate()
        {
            // The import needs at least one WellBore in the project, since designs are only
            // attached to existing wellbores.
            return Project.Items.OfType<WellBore>().Any();
        }

        public override bool ProcessFileContent()
        {
            WellBore wellBore = null;
            WellDesign wellDesign = null;

            // Keyed by wellbore, so a second report for the same wellbore replaces the first
            // design in this map, although targets from the first have already been added to the
            // project.
            Dictionary<WellBore, WellDesign> wellDesigns =  new Dictionary<WellBore, WellDesign>();

            bool isWellDesign = false;
            var keys = FileComponents.Keys;
            foreach (int key in keys)
            {
                string[] values = FileComponents[key].ToArray();

                if (IsWellDesign(values))
                {
                    // Clearing the current wellbore and design means rows of the new report are
                    // ignored until its Name: row binds a wellbore.
                    isWellDesign = true;
                    wellBore = null;
                    wellDesign = null;
                }
                else if (values[0].Contains("Name:"))
                {
                    // Only the first Name: row after a header is used; clearing isWellDesign makes
                    // any later Name: row a no-op.
                    if (isWellDesign)
                    {
                        var wellBoreName = GetName(values, 1);
                        wellBore = Project.FindByName<WellBore>(wellBoreName, true);
                        // If no wellbore matches, wellDesign stays null and every row up to the
                        // next header is skipped.
                        if (wellBore != null)
                        {
                            wellDesign = new WellDesign() { WellBore = wellBore };
                            wellDesigns[wellBore] = wellDesign;
                        }

                        isWellDesign = false;
                    }
                }
                else if (wellDesign != null)
                {
                    if (values[0].Contains("Color:"))
                    {
                        int r = System.Convert.ToInt32(values[1], CultureInfo.InvariantCulture);
                        int g = System.Convert.ToInt32(values[2], CultureInfo.InvariantCulture);
                        int b = System.Convert.ToInt32(values[3], CultureInfo.InvariantCulture);
                        int a = 256;
                        // The colour goes on the wellbore, not on the design, with 0–255
                        // components scaled to 0–1.
                        wellBore.Color = new Color(r / 255f, g / 255f, b / 255f, a / 255f);
                    }
                    else if(IsWellHeadNorthing(values))
                    {
                        // The northing row sets the x factor from token 4, the easting row sets
                        // the y factor, and the surface elevation row sets the z factor from token
                        // 3.
                        GetXUnitFactor(values[4]); 
                    }
                    else if(IsWellHeadEasting(values))
                    {
                        GetYUnitFactor(values[4]);
                    }
                    else if (IsWellHeadElevation(values))
                    {
                        GetZUnitFactor(values[3]);
                    }
                    else if (IsWellHead(values))
                    {
                        var defaultName = "Well head";
                        // In every target row, x is read from the token after y: tokens 3 and 2
                        // here, 4 and 3 for the kick-off point, and 2 and 1 for turning and target
                        // points.
                        var wh_x = System.Convert.ToDouble(values[3], CultureInfo.InvariantCulture) * xUnitFactor;
                        var wh_y = System.Convert.ToDouble(values[2], CultureInfo.InvariantCulture) * yUnitFactor;
                        var wh_z = System.Convert.ToDouble(values[4], CultureInfo.InvariantCulture) * zUnitFactor;
                        var target = wellDesign.AddTarget(defaultName, wh_x, wh_y, wh_z);
                        Project.Add(target);
                    }
                    else if (IsKickOfPoint(values))
                    {
                        var defaultName = "Kick off point";
                        var k_x = System.Convert.ToDouble(values[4], CultureInfo.InvariantCulture) * xUnitFactor;
                        var k_y = System.Convert.ToDouble(values[3], CultureInfo.InvariantCulture) * yUnitFactor;
                        var k_z = System.Convert.ToDouble(values[5], CultureInfo.InvariantCulture) * zUnitFactor;
                        var target = wellDesign.AddTarget(defaultName, k_x, k_y, k_z);
                        Project.Add(target);
                    }
                    else if (IsTurningPoint(values) || IsTargetPoint(values))
                    {
                        // Turning and target points are named by token 0 of their row, whereas the
                        // well head and kick-off point use fixed names.
                        var name = values[0];
                        var p_x = System.Convert.ToDouble(values[2], CultureInfo.InvariantCulture) * xUnitFactor;
                        var p_y = System.Convert.ToDouble(values[1], CultureInfo.InvariantCulture) * yUnitFactor;
                        var p_z = System.Convert.ToDouble(values[3], CultureInfo.InvariantCulture) * zUnitFactor;
                        var target = wellDesign.AddTarget(name, p_x, p_y, p_z);
                        Project.Add(target);
                    }
                }
            }

            // Designs are assigned only after all rows are read, and Refresh is then called once
            // for all affected wellbores.
            foreach(var kvp in wellDesigns)
            {
                kvp.Key.WellDesign = kvp.Value;
            }
            Project.Refresh(wellDesigns.Keys);

            return wellDesigns.Count > 0;
        }

        private static bool IsWellDesign(string[] values)
        {
            // Enumerable.Contains matches whole tokens case-sensitively, unlike the substring test
            // on values[0] used for Name: and Color:.
            return values.Contains("Well") && values.Contains("design") && values.Contains("report");
        }

        private static bool IsWellHeadNorthing(string[] values)
        {
            return values.Contains("Well") && values.Contains("head") && values.Contains("northing:") && values.Length >= 5;
        }


        private static bool IsWellHeadEasting(string[] values)
        {
            return values.Contains("Well") && values.Contains("head") && values.Contains("easting:") && values.Length >= 5;
        }
        
        private static bool IsWellHeadElevation(string[] values)
        {
            return values.Contains("Surface") && values.Contains("elevation:") && values.Length >= 4;
        }
        private static bool IsWellHead(string[] values)
        {
            return values.Contains("Well") && values.Contains("head") && values.Length >= 9;
        }
        private static bool IsKickOfPoint(string[] values)
        {
            return values.Contains("Kick") && values.Contains("off") && values.Contains("point") && values.Length >= 9;
        }
        private static bool IsTurningPoint(string[] values)
        {
            return values.Contains("TurningPoint") && values.Length >= 9;
        }
        private static bool IsTargetPoint(string[] values)
        {
            return values.Contains("Target") && values.Length >= 9;
        }
    }
}
