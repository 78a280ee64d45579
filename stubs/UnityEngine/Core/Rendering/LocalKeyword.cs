// Stand-in for UnityEngine.Rendering.LocalKeyword (Unity engine): a shader keyword by name.
namespace UnityEngine.Rendering
{
    public readonly struct LocalKeyword
    {
        public string name { get; }
        public bool isValid => name != null;
        public LocalKeyword(Shader shader, string name) { this.name = name; }
    }
}
