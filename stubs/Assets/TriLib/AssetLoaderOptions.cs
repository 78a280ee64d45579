// Stand-in for TriLibCore.AssetLoaderOptions (TriLib 2): model loading options.
namespace TriLibCore
{
    public class AssetLoaderOptions
    {
        public bool GenerateColliders;
        public bool ReadEnabled;
    }
}
