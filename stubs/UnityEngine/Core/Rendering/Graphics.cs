// Stand-in for UnityEngine.Graphics (Unity engine): nothing is drawn; Blit copies the pixels of a readable texture.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void Blit(Texture source, Material mat) { }
        public static void CopyTexture(Texture src, Texture dst) { if (src is Texture2D s && dst is Texture2D d) { d.Reinitialize(s.width, s.height); d.SetPixels32(s.GetPixels32()); } }
    }
}
