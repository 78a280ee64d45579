/*
 * Builds a triangulated ribbon between two well bores and attaches the gap distance to it. Both
 * bores are split into the same number of equal measured-depth steps, and the stations paired at
 * each step are joined by a straight line of ten vertices. Consecutive lines are stitched into
 * triangles. Every vertex carries the distance between its paired stations through a "Distance"
 * property, so the vertex list and the distance list must stay the same length and in the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Objects.Accessors;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Logic
{
#nullable enable
  internal static class AntiCollisionCalculator
  {
    /// <summary>
    /// Returns null when either bore is null. Otherwise the plane is named "first-second" and
    /// marked as modelled.
    /// </summary>
    public static IAntiCollisionPlane? Calculate(string itemID, WellBore? firstWellBore, WellBore? secondWellBore)
    {
      if (firstWellBore == null || secondWellBore == null)
        return null;

      // stations is the number of MD intervals on each bore, and itemCount is the number of
      // vertices placed along each connecting line.
      const int stations = 20;
      const int itemCount = 10;

      var antiCollision = new AntiCollisionPlane((ItemId)itemID) { Name = firstWellBore.Name + "-" + secondWellBore.Name, FirstWellBore = firstWellBore, SecondWellBore = secondWellBore, IsModelled = true };
      IWellBore firstWellBoreInterface = antiCollision.FirstWellBore;
      IWellBore secondWellBoreInterface = antiCollision.SecondWellBore;

      // Each bore's range runs from its first to its last station entry, so the code reads the
      // station list as being ordered by MD.
      double firstWellBoreMin = firstWellBoreInterface.Stations[0].MD;
      double firstWellBoreMax = firstWellBoreInterface.Stations[firstWellBoreInterface.Stations.Count - 1].MD;
      double secondWellBoreMin = secondWellBoreInterface.Stations[0].MD;
      double secondWellBoreMax = secondWellBoreInterface.Stations[secondWellBoreInterface.Stations.Count - 1].MD;

      // Example: first bore MD 1000 to 3000 gives a spacing of 100, and second bore MD 500 to 1500
      // gives 50. Step n then pairs MD 1000+100n with MD 500+50n.
      double firstSpacing = (firstWellBoreMax - firstWellBoreMin) / stations;
      double secondSpacing = (secondWellBoreMax - secondWellBoreMin) / stations;

      int stationsTotal = 0;
      List<float> distances = new List<float>();

      // Float accumulation may drop or keep the last sample, so the station count is 20 or 21. A
      // zero range never advances, so the step count also caps the loop at 21 stations.
      for (double firstStationMD = firstWellBoreMin; firstStationMD <= firstWellBoreMax && stationsTotal <= stations; firstStationMD += firstSpacing)
      {
        // The second MD is computed from the step count rather than accumulated, so it tracks the
        // same fraction of its range as the first bore.
        double secondStationMD = secondWellBoreMin + stationsTotal * secondSpacing;

        IStation firstStation = firstWellBoreInterface.GetStation(firstStationMD);
        IStation secondStation = secondWellBoreInterface.GetStation(secondStationMD);

        float dX = secondStation.Location.x - firstStation.Location.x;
        float dY = secondStation.Location.y - firstStation.Location.y;
        float dZ = secondStation.Location.z - firstStation.Location.z;

        // The distance is computed once per station pair and added once for each of the ten
        // vertices, which keeps distances index-aligned with the vertices.
        double distance = Math.Sqrt(dX * dX + dY * dY + dZ * dZ);

        for (int i = 0; i < itemCount; i++)
        {
          // t takes the values 0, 1/9, ..., 1, so vertex 0 sits on the first bore and vertex 9 on
          // the second.
          float t = i / (float)(itemCount - 1);

          float x = firstStation.Location.x + t * (secondStation.Location.x - firstStation.Location.x);
          float y = firstStation.Location.y + t * (secondStation.Location.y - firstStation.Location.y);
          float z = firstStation.Location.z + t * (secondStation.Location.z - firstStation.Location.z);

          antiCollision.AddVertex(new Vector3(x, y, z));
          distances.Add((float)distance);
        }
        stationsTotal++;
      }

      // Row k holds vertices k*10 to k*10+9, and each cell between rows k and k+1 gives two
      // triangles. Example k=1, i=2: (12,13,22) and (13,23,22). A single station gives no
      // triangles.
      for (int k = 0; k < stationsTotal - 1; k++)
      {
        for (int i = 0; i < itemCount - 1; i++)
        {
          int index0 = i + k * itemCount;
          int index1 = index0 + 1;
          int index2 = i + (k + 1) * itemCount;
          int index3 = index2 + 1;
          antiCollision.AddTriangle(index0, index1, index2);
          antiCollision.AddTriangle(index1, index3, index2);
        }
      }

      antiCollision.UpdateCreateProperty();
      CreateDistanceProperty(antiCollision, distances);

      return antiCollision;
    }

    /// <summary>
    /// Reuses the first property named "Distance", or creates and adds one. In both cases the
    /// accessor is then set to the given list, so a repeat call replaces the old values.
    /// </summary>
    public static void CreateDistanceProperty(AntiCollisionPlane antiCollisionPlane, List<float> distances)
    {
      IProperty? distanceProperty = antiCollisionPlane.Properties.FirstOrDefault(x => x.Name == "Distance");
      if (distanceProperty == null)
      {
        distanceProperty = new Property(ItemId.NewItemId(), new ValuesPropertyAccessor(distances), JewelPropertyTemplate.Distance) { Name = "Distance" };
        antiCollisionPlane.AddProperty(distanceProperty);
      }
      distanceProperty.Accessor = new ValuesPropertyAccessor(distances);
    }
  }
#nullable disable
}
