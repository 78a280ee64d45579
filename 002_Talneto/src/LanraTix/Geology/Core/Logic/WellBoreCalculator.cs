/*
 * Builds well bores: vertical, deviated, side-track, spline-fitted and copied wells. It also adds,
 * inserts and removes targets on a well's design. Target edits end in CalculateWellDesign, which
 * runs the trajectory calculator chosen by the design's Algorithm and bumps versions. It then
 * recomputes and refreshes logs whose name begins with "DLS". Services come from ServiceContainer:
 * IProjectService finds items by id, and IWellCalculationService gives the project's depth range.
 * Each new well gets a WellDesign whose WellBore points back to it, and targets hold that design.
 * CalculateWellDesign reaches the bore and its logs through those links, so both must be set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Geology.Core.Commands.Dtos;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Platform.Core.Algorithms.Spline;
using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Color = Talneto.LanraTix.Platform.Core.Graphics.Color;

namespace Talneto.LanraTix.Geology.Core.Logic
{
    public static class WellBoreCalculator
    {
        public static int ModelingControlPointDistance = 400;

        /// <summary>
        /// Builds a straight vertical well at the picked x,y. It runs from the project's minimum
        /// well depth to the picked z, and on to the maximum depth when that is deeper. For
        /// example, min 0, pick 1500 and max 3000 give three stations with MD 0, 1500 and 3000. The
        /// second station's MD is the raw picked z, not its distance below min.
        /// </summary>
        public static WellBore CreateVertical(WellCreateVerticalCommandDto commandDto)
        {
            var projectService = ServiceContainer.Instance.GetService<IProjectService>();
            var wellCalculator = ServiceContainer.Instance.GetService<IWellCalculationService>();

            var min = wellCalculator.GetMinWellBoreDepth(projectService.Project);
            var max = wellCalculator.GetMaxWellBoreDepth(projectService.Project);

            var v = commandDto.Location;

            // The tie-in has x,y of zero, which matches CreateSideTrack, where the tie-in x,y are
            // offsets from the well's Location.
            var w = new WellBore(commandDto.ItemId)
            {
                Name = commandDto.Name,
                Color = new Color(0.0f, 0.63529414f, 0.9098039f, 1.0f),
                Location = new Vector3(v.x, v.y, (float)min),
                TieIn = new Station() { Location = new Vector3(0.0f, 0.0f, (float)min) },
                IsModelled = true
            };

            var s1 = new Station(0, 0, 0);
            s1.Location = new Vector3(v.x, v.y, (float)min);
            w.Stations.Add(s1);

            var s2 = new Station(v.z, 0, 0);
            s2.Location = new Vector3(v.x, v.y, v.z);
            w.Stations.Add(s2);

            if (max > v.z)
            {
                var s3 = new Station(max, 0, 0);
                s3.Location = new Vector3(v.x, v.y, (float)max);
                w.Stations.Add(s3);
            }

            // No Algorithm is set on this design, so it keeps its default value.
            var wd = new WellDesign() { WellBore = w };
            w.WellDesign = wd;

            return w;
        }

        /// <summary>
        /// Creates a well with only a surface station at the minimum depth. The rest of its path is
        /// left for CalculateWellDesign, using the command's algorithm once targets are added.
        /// </summary>
        public static WellBore CreateDeviated(WellCreateDeviatedCommandDto commandDto)
        {
            var projectService = ServiceContainer.Instance.GetService<IProjectService>();
            var wellCalculator = ServiceContainer.Instance.GetService<IWellCalculationService>();

            var min = wellCalculator.GetMinWellBoreDepth(projectService.Project);

            var v = commandDto.Location;

            var tieIn = new Station() { Location = new Vector3(0.0f, 0.0f, (float)min) };

            var w = new WellBore(commandDto.ItemId)
            {
                Name = commandDto.Name,
                Color = Color.RED,
                Location = new Vector3(v.x, v.y, (float)min),
                TieIn = tieIn,
                IsModelled = true
            };

            var wd = new WellDesign() { WellBore = w, Algorithm = commandDto.Algorithm };

            var s1 = new Station(0, 0, 0);
            s1.Location = new Vector3(v.x, v.y, (float)min);
            w.Stations.Add(s1);

            w.WellDesign = wd;

            return w;
        }

        /// <summary>
        /// Looks up the well by id without a null check and appends a target with a fresh id. It
        /// then overwrites the design's algorithm with the command's before recalculating, so later
        /// edits use the new algorithm.
        /// </summary>
        public static ITarget AddTarget(WellTargetAddCommandDto commandDto)
        {
            var projectService = ServiceContainer.Instance.GetService<IProjectService>();
            WellBore wellBore = projectService.Project.FindById<WellBore>(commandDto.ItemId);

            Target target =
                new Target(Platform.Core.Objects.ItemId.NewItemId())
                {
                    Name = $"Target",
                    WellDesign = wellBore.WellDesign,
                    Location = commandDto.Location,
                    IsModelled = true
                };

            wellBore.WellDesign.AddTarget(target);
            wellBore.WellDesign.Algorithm = commandDto.Algorithm;

            CalculateWellDesign(wellBore.WellDesign);

            return target;
        }

        /// <summary>
        /// Unlike AddTarget, the design's algorithm is left as it is, and the design is
        /// recalculated once for the whole batch rather than once per target.
        /// </summary>
        public static List<ITarget> AddTargets(IWellBore wellBore, List<WellTargetAddCommandDto> commandDtos)
        {
            var list = new List<ITarget>();

            foreach (var commandDto in commandDtos)
            {
                list.Add(new Target(Platform.Core.Objects.ItemId.NewItemId())
                {
                    Name = $"Target",
                    WellDesign = wellBore.WellDesign,
                    Location = commandDto.Location,
                    IsModelled = true
                });
            }

            wellBore.WellDesign.AddTargets(list);

            CalculateWellDesign(wellBore.WellDesign);

            return list;
        }

        public static ITarget InsertTarget(IWellBore wellBore, WellTargetInsertCommandDto commandDto)
        {
            Target target =
                new Target(Platform.Core.Objects.ItemId.NewItemId())
                {
                    Name = $"Target",
                    WellDesign = wellBore.WellDesign,
                    Location = commandDto.Location,
                    IsModelled = true
                };

            // Where the target goes is decided by WellDesign.InsertTarget; the algorithm is
            // replaced and the design recalculated afterwards, as in AddTarget.
            wellBore.WellDesign.InsertTarget(target);
            wellBore.WellDesign.Algorithm = commandDto.Algorithm;

            CalculateWellDesign(wellBore.WellDesign);

            return target;
        }

        /// <summary>
        /// Removes the target from its own design's list, then recalculates that design. The
        /// removed target is returned so the caller still holds it.
        /// </summary>
        public static ITarget RemoveTarget(ITarget target)
        {
            target.WellDesign.Targets.Remove(target);

            CalculateWellDesign(target.WellDesign);

            return target;
        }

        /// <summary>
        /// The parent station nearest the picked location becomes the branch point. Its x,y are
        /// stored relative to the parent's Location, while its z stays absolute, and it keeps the
        /// parent's inclination and azimuth.
        /// </summary>
        public static WellBore CreateSideTrack(WellCreateSideTrackCommandDto commandDto)
        {
            var projectService = ServiceContainer.Instance.GetService<IProjectService>();
            WellBore parentWellBore = projectService.Project.FindById<WellBore>(commandDto.ParentWellBoreId);

            var v = commandDto.Location;

            var currentStation = parentWellBore.GetNearestStation(v);

            var tieInX = currentStation.Location.x - parentWellBore.Location.x;
            var tieInY = currentStation.Location.y - parentWellBore.Location.y;
            var tieInZ = currentStation.Location.z;

            var tieIn = new Station()
            {
                Location = new Vector3(tieInX, tieInY, tieInZ),
                MD = currentStation.MD,
                Inclination = currentStation.Inclination,
                Azimuth = currentStation.Azimuth
            };

            // Overrides the MD copied above, so the tie-in starts at MD 0.
            tieIn.MD = 0;

            var w = new WellBore(commandDto.ItemId)
            {
                Name = commandDto.Name,
                Color = Color.GREEN,
                Location = new Vector3(parentWellBore.Location.x, parentWellBore.Location.y, parentWellBore.Location.z),
                TieIn = tieIn,
                IsModelled = true
            };

            // The nearest parent station becomes the side track's first station, and its
            // trajectory is filled in later by CalculateWellDesign.
            w.Stations.Add(currentStation);

            var wd = new WellDesign()
            {
                WellBore = w,
                IsSideTrack = true,
                Algorithm = commandDto.Algorithm
            };

            w.WellDesign = wd;

            return w;
        }

        /// <summary>
        /// Builds a well whose stations are fitted through the command's locations by
        /// UpdateStations. That list must hold at least one point, and the tie-in is a default
        /// Station.
        /// </summary>
        public static WellBore Create(WellCreateCommandDto commandDto)
        {
            var locations = commandDto.Locations;

            var w = new WellBore(commandDto.ItemId)
            {
                Name = commandDto.Name,
                Color = commandDto.Color,
                Location = commandDto.Location,
                TieIn = new Station(),
                IsModelled = true
            };

            UpdateStations(w, locations);

            return w;
        }

        /// <summary>
        /// Copies a well under a new id with the next palette colour. Location and TieIn are
        /// assigned directly, and the stations are taken into a new list. targetIDs is read by
        /// position alongside the original targets, so it needs at least as many ids as there are
        /// targets. No recalculation is run.
        /// </summary>
        public static WellBore CopyExistingWellBore(WellCopyCommandDto commandDto, IWellBore originalWellBore, List<string> targetIDs)
        {
            var w = new WellBore(commandDto.ItemId)
            {
                Name = commandDto.Name,
                Color = Color.NextColor(),
                Location = originalWellBore.Location,
                TieIn = originalWellBore.TieIn,
                IsModelled = true,
                Stations = originalWellBore.Stations.ToList()
            };


            if (originalWellBore.WellDesign == null)
            {
                // With no design to copy, the algorithm comes from the copy's TrajectoryAlgorithm.
                w.WellDesign = new WellDesign()
                {
                    WellBore = w,
                    Algorithm = w.TrajectoryAlgorithm
                };
            }
            else
            {
                w.WellDesign = new WellDesign()
                {
                    WellBore = w,
                    Algorithm = originalWellBore.WellDesign.Algorithm,
                    IsSideTrack = originalWellBore.WellDesign.IsSideTrack
                };

                var targetList = new List<ITarget>();

                for (var q = 0; q < originalWellBore.WellDesign.Targets.Count; q++)
                {
                    var originalTarget = originalWellBore.WellDesign.Targets[q];

                    targetList.Add(new Target(targetIDs[q])
                    {
                        Name = originalTarget.Name,
                        WellDesign = w.WellDesign,
                        Location = originalTarget.Location,
                        IsModelled = true
                    });
                }

                w.WellDesign.AddTargets(targetList);
            }

            return w;
        }

        /// <summary>
        /// Replaces all stations with 100 samples of a 3D spline. The spline runs from the well's
        /// Location through the first location, selected interior points and the last location.
        /// Each station's MD is the running sum of chord lengths between samples. Inclination and
        /// azimuth come from each sample and the one before it.
        /// </summary>
        private static void UpdateStations(IWellBore wellbore, List<Vector3> locations)
        {
            var service = ServiceContainer.Instance.GetService<IWellCalculationService>();

            var spline = new Spline3D();

            spline.AddPoint(wellbore.Location);

            // An interior point is kept only when it is more than a fifth of the total path length
            // from both the last kept point and the end. With a 1000-unit path, a point 150 units
            // from the previous kept point is dropped.
            var limitSegment = Length(locations) / 5;

            var location = locations[0];
            spline.AddPoint(location);

            var prevLocation = location;
            var endLocation = locations[locations.Count - 1];

            for (var i = 1; i < locations.Count - 1; i++)
            {
                location = locations[i];

                var d2 = Vector3.Distance(prevLocation, location);
                var d3 = Vector3.Distance(location, endLocation);

                if (d2 > limitSegment && d3 > limitSegment)
                {
                    spline.AddPoint(location);
                    prevLocation = location;
                }
            }

            spline.AddPoint(endLocation);

            spline.CalcSpline();

            var tl = 0.0;

            wellbore.Stations.Clear();

            var prevPoint = spline.GetPoint(0);

            // The spline is sampled at t = 0.01 through 1.00, so the first station lies one step
            // past t = 0 and the list always ends with 100 stations.
            for (var i = 1; i <= 100; i++)
            {
                var point = spline.GetPoint((float)i / 100);

                var dx = point.x - prevPoint.x;
                var dy = point.y - prevPoint.y;
                var dz = point.z - prevPoint.z;

                var dl = Math.Sqrt(dx * dx + dy * dy + dz * dz);

                var azimuth = VectorCalculations.CalculateAzimuth(prevPoint, point);
                var inclination = VectorCalculations.CalculateInclination(prevPoint, point);

                tl += dl;

                var station = new Station(tl, inclination, azimuth)
                {
                    Location = new Vector3(point.x, point.y, point.z)
                };

                wellbore.Stations.Add(station);

                prevPoint = point;
            }
        }

        /// <summary>
        /// Returns the summed lengths of consecutive segments, or 0 for fewer than two points.
        /// </summary>
        private static double Length(List<Vector3> locations)
        {
            double l = 0;

            for (var i = 0; i < locations.Count - 1; i++)
            {
                var d = Vector3Ex.Distance3D(locations[i], locations[i + 1]);

                l += d;
            }

            return l;
        }

        /// <summary>
        /// Algorithms other than MINCURVATURE and XYZ compute nothing, but versions are still
        /// bumped. Any exception from the calculators or version bumps is logged and swallowed, and
        /// the DLS logs are recomputed afterwards either way.
        /// </summary>
        public static void CalculateWellDesign(IWellDesign wellDesign)
        {
            try
            {
                switch (wellDesign.Algorithm)
                {
                    case TRAJECTORY_ALGORITHM.MINCURVATURE:
                        WellDesignMinimumCurvatureCalculator.Calculate(wellDesign);
                        break;
                    case TRAJECTORY_ALGORITHM.XYZ:
                        WellDesignXYZCalculator.Calculate(wellDesign);
                        break;
                }

                wellDesign.BumpVersion();
                wellDesign.WellBore.BumpVersion();
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }

            var modifiedItems = new List<Platform.Core.Objects.IItem>();

            foreach (var log in wellDesign.WellBore.Logs)
            {
                // Any log whose name starts with "DLS" (case-sensitive) is recalculated from the
                // updated design.
                if (log.Name.StartsWith("DLS"))
                {
                    DLSCalculator.Calculate(log);
                    modifiedItems.Add(log);
                }
            }

            // Refresh runs only when at least one log changed, and receives all changed logs in a
            // single call.
            if (modifiedItems.Count > 0)
            {
                var projectService = ServiceContainer.Instance.GetService<IProjectService>();
                projectService.Project.Refresh(modifiedItems);
            }
        }
    }
}
