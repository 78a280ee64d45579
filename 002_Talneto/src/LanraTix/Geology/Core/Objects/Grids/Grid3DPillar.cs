/*
 * Models a grid pillar with one depth array per corner, where Depths serves as the SW corner.
 * Prepare fills in missing corners according to the displacement direction. GetDepth and
 * GetLocation then read a layer for a chosen corner, and GetLocation places that depth on the
 * straight line from LocationTop to LocationBase.
 */
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Objects.Grids
{
  public class Grid3DPillar : IGrid3DPillar
  {
    public int Index { get; set; }
    public DisplacementDirection DisplacementDirection { get; set; }
    public Vector3 LocationTop { get; set; }
    public Vector3 LocationBase { get; set; }
    public float[] Depths { get; set; }
    public float[] DepthsSE { get; set; }
    public float[] DepthsNW { get; set; }
    public float[] DepthsNE { get; set; }
    public bool IsUndefined { get; set; }

    /// <summary>
    /// Missing corners are filled by sharing array references, not by copying. Later writes through
    /// one corner are therefore seen by every corner that shares the array.
    /// </summary>
    public void Prepare()
    {
      bool hasSW = Depths != null && Depths.Any();
      bool hasSE = DepthsSE != null && DepthsSE.Any();
      bool hasNW = DepthsNW != null && DepthsNW.Any();
      bool hasNE = DepthsNE != null && DepthsNE.Any();

      // With no displacement, the first non-empty array in the order SW, SE, NW, NE is shared by
      // all four corners. If every array is empty, nothing is assigned.
      if (DisplacementDirection == DisplacementDirection.NONE)
      {
        if (hasSW)
        {
          DepthsSE = Depths;
          DepthsNW = Depths;
          DepthsNE = Depths;
        }
        else if (hasSE)
        {
          Depths = DepthsSE;
          DepthsNW = DepthsSE;
          DepthsNE = DepthsSE;
        }
        else if (hasNW)
        {
          Depths = DepthsNW;
          DepthsSE = DepthsNW;
          DepthsNE = DepthsNW;
        }
        else if (hasNE)
        {
          Depths = DepthsNE;
          DepthsSE = DepthsNE;
          DepthsNW = DepthsNE;
        }
      }
      else if (DisplacementDirection == DisplacementDirection.ALL)
        return;

      // The flags are recomputed because the NONE branch may have filled corners.
      hasSW = Depths != null && Depths.Any();
      hasSE = DepthsSE != null && DepthsSE.Any();
      hasNW = DepthsNW != null && DepthsNW.Any();
      hasNE = DepthsNE != null && DepthsNE.Any();

      // The cast reuses the numeric value as FaultDirection flags, so the HasFlag tests rely on
      // the two enums sharing values.
      var faultDirection = (FaultDirection)DisplacementDirection;

      // A missing SW corner takes SE, then NE, then NW when WEST is flagged, and otherwise NW,
      // then NE, then SE. The flag updated afterwards lets later corners copy from SW.
      if (!hasSW)
      {
        if (faultDirection.HasFlag(FaultDirection.WEST))
        {
          if (hasSE)
            Depths = DepthsSE;
          else if (hasNE)
            Depths = DepthsNE;
          else Depths = DepthsNW;
        }
        else
        {
          if (hasNW)
            Depths = DepthsNW;
          else if (hasNE)
            Depths = DepthsNE;
          else Depths = DepthsSE;
        }

        hasSW = Depths.Any();
      }

      // A missing SE corner prefers NE when SOUTH is flagged and SW otherwise.
      if (!hasSE)
      {
        if (faultDirection.HasFlag(FaultDirection.SOUTH))
        {
          if (hasNE)
            DepthsSE = DepthsNE;
          else if (hasNW)
            DepthsSE = DepthsNW;
          else DepthsSE = Depths;
        }
        else
        {
          if (hasSW)
            DepthsSE = Depths;
          else if (hasNW)
            DepthsSE = DepthsNW;
          else DepthsSE = DepthsNE;
        }

        hasSE = DepthsSE.Any();
      }

      // NE is filled before NW, so a missing NW corner can borrow the array just assigned to NE.
      if (!hasNE)
      {
        if (faultDirection.HasFlag(FaultDirection.EAST))
        {
          if (hasNW)
            DepthsNE = DepthsNW;
          else if (hasSW)
            DepthsNE = Depths;
          else DepthsNE = DepthsSE;
        }
        else
        {
          if (hasSE)
            DepthsNE = DepthsSE;
          else if (hasSW)
            DepthsNE = Depths;
          else DepthsNE = DepthsNW;
        }

        hasNE = DepthsNE.Any();
      }

      // A missing NW corner prefers SW when NORTH is flagged and NE otherwise.
      if (!hasNW)
      {
        if (faultDirection.HasFlag(FaultDirection.NORTH))
        {
          if (hasSW)
            DepthsNW = Depths;
          else if (hasSE)
            DepthsNW = DepthsSE;
          else DepthsNW = DepthsNE;
        }
        else
        {
          if (hasNE)
            DepthsNW = DepthsNE;
          else if (hasSE)
            DepthsNW = DepthsSE;
          else DepthsNW = Depths;
        }
      }
    }

    /// <summary>
    /// Any direction other than SE, NW or NE reads the SW array.
    /// </summary>
    public float GetDepth(int k, PillarDirection direction)
    {
      float depth;

      switch (direction)
      {
        case PillarDirection.SW:
          depth = Depths[k];
          break;
        case PillarDirection.SE:
          depth = DepthsSE[k];
          break;
        case PillarDirection.NW:
          depth = DepthsNW[k];
          break;
        case PillarDirection.NE:
          depth = DepthsNE[k];
          break;
        default:
          depth = Depths[k];
          break;
      }

      return depth;
    }

    public Vector3 GetLocation(int k, bool topLocation, PillarDirection direction)
    {
      Vector3 location;

      switch (direction)
      {
        case PillarDirection.SW:
          location = GetLocationInternal(k, topLocation, Depths);
          break;
        case PillarDirection.SE:
          location = GetLocationInternal(k, topLocation, DepthsSE);
          break;
        case PillarDirection.NW:
          location = GetLocationInternal(k, topLocation, DepthsNW);
          break;
        case PillarDirection.NE:
          location = GetLocationInternal(k, topLocation, DepthsNE);
          break;
        default:
          location = GetLocationInternal(k, topLocation, Depths);
          break;
      }

      return location;
    }

    /// <summary>
    /// The top face reads depths[k] and the bottom face depths[k+1], so the array needs k+2
    /// entries. Example: top (0,0,0), base (10,0,-100) and depth -50 give t=0.5 and the point
    /// (5,0,-50).
    /// </summary>
    private Vector3 GetLocationInternal(int k, bool top, float[] depths)
    {
      float z1 = LocationTop.z;
      float z2 = LocationBase.z;
      float locK = top ? depths[k] : depths[k + 1];

      float t = (locK - z1) / (z2 - z1);

      float x = LocationTop.x + t * (LocationBase.x - LocationTop.x);
      float y = LocationTop.y + t * (LocationBase.y - LocationTop.y);

      // The float3 is converted implicitly to the Vector3 return type.
      return new float3(x, y, locK);
    }
  }
}
