// Stand-in for UnityEngine.Screen (Unity engine): a fixed-size screen the start may resize.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}
