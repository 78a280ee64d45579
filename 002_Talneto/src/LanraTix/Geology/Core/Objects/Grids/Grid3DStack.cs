/*
 * Represents one grid cell column at (I, J), bounded by four pillars and carrying its fault side.
 */
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;

namespace Talneto.LanraTix.Geology.Core.Objects.Grids
{
  public class Grid3DStack : IGrid3DStack
  {
    public int I { get; set; }
    public int J { get; set; }
    public IGrid3DPillar Pillar0 { get; set; }
    public IGrid3DPillar Pillar1 { get; set; }
    public IGrid3DPillar Pillar2 { get; set; }
    public IGrid3DPillar Pillar3 { get; set; }
    public Grid3DFaultSide FaultSide { get; set; }

    /// <summary>
    /// The column counts as undefined if any one of its four pillars is, and all four pillars must
    /// be set before this is called.
    /// </summary>
    public bool IsUndefined()
    {
      return Pillar0.IsUndefined || Pillar1.IsUndefined || Pillar2.IsUndefined || Pillar3.IsUndefined;
    }
  }
}
