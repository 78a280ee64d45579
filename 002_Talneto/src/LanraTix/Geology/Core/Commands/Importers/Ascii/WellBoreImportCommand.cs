/*
 * Builds WellBore items from an ASCII well file, where each OBJECT WELL row starts a wellbore and
 * the rows after it describe its path. The path comes either as XYZ positions passed to
 * AddLocation, or as measured depth, inclination and azimuth stations passed to AddStation. The
 * ImportType property chooses between them, and TYPE rows switch it. For MD data,
 * CalculateLocations runs on a wellbore when it is closed, at the next WELL row or at the end of
 * the rows, before it joins the list added to the project. UNITS rows set the scale factors used
 * by later rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Talneto.LanraTix.Geology.Core.Enums;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using NaughtyAttributes;
using UnityEngine;
using Talneto.LanraTix.Platform.Core.Commands.Import;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Core.Objects;
using Color = Talneto.LanraTix.Platform.Core.Graphics.Color;

namespace Talneto.LanraTix.Geology.Core.Commands.Importers.Ascii
{
    public class WellBoreImportCommandFactory : ImportCommandFactory<WellBoreImportCommand, WellBore>
    {
        /// <summary>
        /// Associates this command and the WellBore type with the single "well" identifier.
        /// </summary>
        public WellBoreImportCommandFactory() : base(new[] { "well" })
        {
        }
    }

    // Wells_v2
    public class WellBoreImportCommand : BaseImportCommand
    {
        public ImportType ImportType { get; set; }
        public WellBoreImportCommand() : base("WellBoreImportCommand")
        {
            // This default only matters for rows before the first WELL row, since each new
            // wellbore resets the mode to MD.
            ImportType = ImportType.XYZ;
        }

        public override bool DoValidate()
        {
            return true;
        }

        public override bool ProcessFileContent()
        {
            List<IItem> wellbores = new List<IItem>();
            // Tracks whether the current wellbore still lacks a head location; the first
            // COORDINATES row, XYZ tie-in or XYZ data row sets it and clears the flag.
            var firstStation = true; // Should be true first well, and then a new dto has this value 
            IWellBore wellbore = null;
            var keys = FileComponents.Keys;
            foreach (int key in keys)
            {
                string[] values = FileComponents[key].ToArray();
                if (values[0].Contains("OBJECT"))
                {
                    if (values[1].Contains("WELL"))
                    {
                        if (wellbore != null)
                        {
                            // The mode checked is the one current when the wellbore is closed,
                            // which is the last TYPE value read inside its block.
                            if (ImportType == ImportType.MD)
                            {
                                wellbore.CalculateLocations();
                            }
                            wellbores.Add(wellbore);
                        }
                        wellbore = new WellBore(ItemId.NewItemId()) { Name = GetName(values, 2) };
                        // Every wellbore starts in MD mode, so a block without a TYPE XYZ row is
                        // read as stations.
                        ImportType = ImportType.MD;
                        firstStation = true;
                    }
                }
                else if (values[0].Contains("TYPE"))
                {
                    if (values[1].Contains("XYZ"))
                    {
                        ImportType = ImportType.XYZ;
                    }
                    else if (values[1].Contains("MD"))
                    {
                        ImportType = ImportType.MD;
                    }
                }
                else if (values[0].Contains("COORDINATES"))
                {
                    var x = (float)Convert.ToDouble(values[1], CultureInfo.InvariantCulture);
                    var y = (float)Convert.ToDouble(values[2], CultureInfo.InvariantCulture);
                    var z = (float)Convert.ToDouble(values[3], CultureInfo.InvariantCulture);
                    // The head location is stored with z negated, e.g. z 25 becomes -25; these
                    // coordinates are not scaled by the unit factors.
                    wellbore.Location = new Vector3(x, y, -z);
                    firstStation = false;
                }
                else if (values[0].Contains("CRS") || values[0].Contains("CSYSTEM") || values[0].Contains("UNKNOWN"))
                {
                    //Do nothing
                }
                else if (values[0].Contains("UNITS"))
                {
                    GetUnitFactors(values);
                }
                else if (values[0].Equals("COLOR"))
                {
                }
                else if (values[0].Contains("WELLSTATUS") ||
                         values[0].Contains("WELLTYPE") ||
                         values[0].Contains("WELLBORE"))
                {
                }
                else if (values[0].Contains("COLORWB") )
                {
                    // A short or non-numeric colour row is swallowed and leaves the wellbore's
                    // colour as it was. The components are parsed as doubles, truncated to int and
                    // scaled from 0–255 to 0–1.
                    try
                    {
                        var r = (int)Convert.ToDouble(values[1], CultureInfo.InvariantCulture);
                        var g = (int)Convert.ToDouble(values[2], CultureInfo.InvariantCulture);
                        var b = (int)Convert.ToDouble(values[3], CultureInfo.InvariantCulture);
                        var a = (int)Convert.ToDouble(values[4], CultureInfo.InvariantCulture);
                        wellbore.Color = new Color(r / 255f, g / 255f, b / 255f, a / 255f);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (values[0].Contains("TIEIN"))
                {
                    if (ImportType == ImportType.XYZ)
                    {
                        // In XYZ mode, tokens 4–6 of a TIEIN row are the scaled tie-in position,
                        // which is added as a path location like any data row.
                        var ti_x = (float)Convert.ToDouble(values[4], CultureInfo.InvariantCulture) * xUnitFactor;
                        var ti_y = (float)Convert.ToDouble(values[5], CultureInfo.InvariantCulture) * yUnitFactor;
                        var ti_z = (float)Convert.ToDouble(values[6], CultureInfo.InvariantCulture) * zUnitFactor;
                        if (firstStation)
                        {
                            // As in the COORDINATES and XYZ data-row cases, the TIEIN location is
                            // stored with z negated.
                            wellbore.Location = new Vector3(ti_x, ti_y, -ti_z);
                            firstStation = false;
                        }

                        wellbore.AddLocation(ti_x, ti_y, ti_z);
                    }
                    else if (ImportType == ImportType.MD)
                    {
                        var md_MD = 0f;
                        var md_Incl = 0f;
                        var md_Azi = 0f;
                        // In MD mode, tokens 1–3 give the scaled measured depth, then inclination
                        // and azimuth in degrees. The station is added, and tokens 4–6 become the
                        // TieIn location, here without z negation.
                        md_MD = (float)(Convert.ToDouble(values[1], CultureInfo.InvariantCulture) * zUnitFactor);
                        md_Incl = (float)Convert.ToDouble(values[2], CultureInfo.InvariantCulture);
                        md_Azi = (float)Convert.ToDouble(values[3], CultureInfo.InvariantCulture);

                        // Angles are converted from degrees to radians before AddStation, e.g. 90
                        // becomes about 1.5708.
                        md_Incl = (float)(md_Incl * Math.PI / 180);
                        md_Azi = (float)(md_Azi * Math.PI / 180);

                        wellbore.AddStation(md_MD, md_Incl, md_Azi);
                        var ti_x = (float)Convert.ToDouble(values[4], CultureInfo.InvariantCulture) * xUnitFactor;
                        var ti_y = (float)Convert.ToDouble(values[5], CultureInfo.InvariantCulture) * yUnitFactor;
                        var ti_z = (float)Convert.ToDouble(values[6], CultureInfo.InvariantCulture) * zUnitFactor;
                        wellbore.TieIn = new Station() { Location = new Vector3(ti_x, ti_y, ti_z) };
                    }
                }
                else if (!values[0].Contains("STATIONS") &&
                         !values[0].Contains("EASTING") &&
                         values[0] != "m" &&
                         values[0] != "ft")
                {
                    // Rows with fewer than three tokens cannot hold a position or station and are
                    // skipped.
                    if (values.Length < 3)
                    {
                        continue;
                    }

                    if (ImportType == ImportType.XYZ)
                    {
                        var x = (float)Convert.ToDouble(values[0], CultureInfo.InvariantCulture) * xUnitFactor;
                        var y = (float)Convert.ToDouble(values[1], CultureInfo.InvariantCulture) * yUnitFactor;
                        var z = (float)Convert.ToDouble(values[2], CultureInfo.InvariantCulture) * zUnitFactor;
                        if (firstStation)
                        {
                            // station = first location from Wellbore
                            wellbore.Location = new Vector3(x, y, -z);
                            firstStation = false;
                        }

                        // The head location keeps z negated, while AddLocation receives the scaled
                        // value unchanged.
                        wellbore.AddLocation(x, y, z);
                    }
                    else if (ImportType == ImportType.MD)
                    {
                        var md = 0f;
                        var incl = 0f;
                        var azi = 0f;
                        // Rows of six or more tokens carry MD, inclination and azimuth in tokens
                        // 3–5, and their first three tokens are not used. Shorter rows hold these
                        // values in tokens 0–2.
                        if (values.Length >= 6)
                        {
                            md = (float)(Convert.ToDouble(values[3], CultureInfo.InvariantCulture) * zUnitFactor);
                            incl = (float)Convert.ToDouble(values[4], CultureInfo.InvariantCulture);
                            azi = (float)Convert.ToDouble(values[5], CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            md = (float)(Convert.ToDouble(values[0], CultureInfo.InvariantCulture) * zUnitFactor);
                            incl = (float)Convert.ToDouble(values[1], CultureInfo.InvariantCulture);
                            azi = (float)Convert.ToDouble(values[2], CultureInfo.InvariantCulture);
                        }

                        incl = (float)(incl * Math.PI / 180);
                        azi = (float)(azi * Math.PI / 180);
                        wellbore.AddStation(md, incl, azi);
                    }
                }
            }
            // The last wellbore has no following WELL row to close it, so it gets the same MD
            // calculation here before being added.
            if (wellbore != null)
            {
                if (ImportType == ImportType.MD)
                {
                    wellbore.CalculateLocations();
                }

                wellbores.Add(wellbore);
            }

            Project.AddRange(wellbores);

            // True when at least one WELL row was found.
            return wellbores.Count > 0;
        }
    }
}
