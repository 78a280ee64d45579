// Stand-in for UnityEngine.RenderSettings (Unity engine): the scene's sky, ambient light and fog, held as set.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Color ambientLight { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
    }
}
