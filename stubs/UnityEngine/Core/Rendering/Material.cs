// Stand-in for UnityEngine.Material (Unity engine): holds its shader, properties and keywords.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Material : Object
    {
        internal PropertyStore m_Props = new PropertyStore();
        internal Renderer m_Owner;
        private HashSet<string> m_Keywords = new HashSet<string>();
        private Dictionary<string, string> m_Tags = new Dictionary<string, string>();
        private int m_RenderQueue = -1;
        private static readonly int s_Color = Shader.PropertyToID("_Color"), s_MainTex = Shader.PropertyToID("_MainTex");

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : shader?.renderQueue ?? 2000; set => m_RenderQueue = value; }
        public Color color { get => GetColor(s_Color); set => SetColor(s_Color, value); }
        public Texture mainTexture { get => GetTexture(s_MainTex); set => SetTexture(s_MainTex, value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public LocalKeyword[] enabledKeywords { get => m_Keywords.Select(k => new LocalKeyword(shader, k)).ToArray(); set => m_Keywords = new HashSet<string>((value ?? new LocalKeyword[0]).Select(k => k.name)); }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Props = mat.m_Props.Copy(); m_Keywords = new HashSet<string>(mat.m_Keywords);
            m_Tags = new Dictionary<string, string>(mat.m_Tags); m_RenderQueue = mat.m_RenderQueue;
        }

        /// <summary>
        /// HasProperty is true for every name once a shader is set, whereas Unity is true only for
        /// properties that shader declares.
        /// </summary>
        public bool HasProperty(string name) => m_Props.Has(Shader.PropertyToID(name)) || shader != null;
        public bool HasProperty(int nameID) => m_Props.Has(nameID) || shader != null;

        public void SetFloat(string name, float value) => m_Props.Set(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => m_Props.Set(nameID, value);
        public float GetFloat(string name) => m_Props.GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_Props.GetFloat(nameID);
        public void SetInt(string name, int value) => m_Props.Set(Shader.PropertyToID(name), (float)value);
        public void SetInt(int nameID, int value) => m_Props.Set(nameID, (float)value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetColor(string name, Color value) => m_Props.Set(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => m_Props.Set(nameID, value);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_Props.Get(nameID, nameID == s_Color ? Color.white : default);
        public void SetVector(string name, Vector4 value) => m_Props.Set(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => m_Props.Set(nameID, value);
        public Vector4 GetVector(string name) => m_Props.Get<Vector4>(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => m_Props.Get<Vector4>(nameID);
        public void SetMatrix(string name, Matrix4x4 value) => m_Props.Set(Shader.PropertyToID(name), value);
        public void SetMatrix(int nameID, Matrix4x4 value) => m_Props.Set(nameID, value);
        public Matrix4x4 GetMatrix(string name) => m_Props.Get<Matrix4x4>(Shader.PropertyToID(name));
        public void SetTexture(string name, Texture value) => m_Props.Set(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => m_Props.Set(nameID, value);
        public Texture GetTexture(string name) => m_Props.Get<Texture>(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => m_Props.Get<Texture>(nameID);
        /// <summary>
        /// The scale is stored under its own key, so GetVector on the texture's _ST property never
        /// sees it. In Unity, SetTextureScale writes the xy of that same _ST vector.
        /// </summary>
        public void SetTextureScale(string name, Vector2 value) => m_Props.Set(Shader.PropertyToID(name + "_ST_Scale"), value);
        public Vector2 GetTextureScale(string name) => m_Props.Get(Shader.PropertyToID(name + "_ST_Scale"), Vector2.one);
        public void SetFloatArray(string name, float[] values) => m_Props.Set(Shader.PropertyToID(name), values);
        public void SetFloatArray(int nameID, float[] values) => m_Props.Set(nameID, values);
        public void SetFloatArray(string name, List<float> values) => m_Props.Set(Shader.PropertyToID(name), values.ToArray());
        public void SetVectorArray(string name, Vector4[] values) => m_Props.Set(Shader.PropertyToID(name), values);
        public void SetVectorArray(int nameID, Vector4[] values) => m_Props.Set(nameID, values);
        public void SetVectorArray(string name, List<Vector4> values) => m_Props.Set(Shader.PropertyToID(name), values.ToArray());

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
        public void EnableKeyword(in LocalKeyword keyword) => m_Keywords.Add(keyword.name);
        public void DisableKeyword(in LocalKeyword keyword) => m_Keywords.Remove(keyword.name);
        public bool IsKeywordEnabled(in LocalKeyword keyword) => m_Keywords.Contains(keyword.name);
        public void SetOverrideTag(string tag, string val) => m_Tags[tag] = val;
    }
}
