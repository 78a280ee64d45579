/*
 * A grey surface whose Map ignores the project argument and simply triangulates the data already
 * held by the Surface base class.
 */
using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Platform.Core.Graphics;

namespace Talneto.LanraTix.Geology.Core.Objects
{
    public class GenericSurface : Surface
    {
        public GenericSurface(ItemId id) : base(id)
        {
            this.Color = Talneto.LanraTix.Platform.Core.Graphics.Color.GREY;
        }

        public override void Map(IProject project)
        {
            DoTriangulate();
        }
    }
}
