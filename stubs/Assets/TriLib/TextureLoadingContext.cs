// Stand-in for TriLibCore.TextureLoadingContext (TriLib 2): the state of one texture load.
namespace TriLibCore
{
    public class TextureLoadingContext
    {
    }
}
