/*
 * Names a kind of surface that adds no members to ISurface.
 */
namespace Talneto.LanraTix.Geology.Core.Objects.Interfaces
{
    public interface IBoundary : ISurface
    {
    }
}
