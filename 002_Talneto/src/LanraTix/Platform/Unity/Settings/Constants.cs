/*
 * Collects fixed strings and numbers shared across the application: scene object names and tags,
 * default colorset names, cloud item type labels, a sentinel float, and the names of material
 * properties and keywords used by shaders. Everything here is const except BatchedColorID, which
 * is computed once when the nested Shader class is first used.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Settings
{
    public static class Constants
    {
        /// <summary>
        /// "Player" is one of Unity's built-in tags, so it exists without being added in the tag
        /// manager.
        /// </summary>
        public const string FirstPersonAvatarTag = "Player";
        public const string AvatarHead = "Head";
        public const string AvatarLaserBeam = "LaserBeam";
        public const string SharedViewer = "SharedViewer";
        public const string SharedProject = "SharedProject";
        public const string Space3D = "Space3D";
        public const string PlacementObject = "PlacementObject";
        public const string ARCamera = "AR Camera";

        public const string Name = "Name";
        public const string DerrickName = "Derrick";
        public const string DrillBitName = "Bit";

        public const string DefaultTextureColorset = "(JS) Depth";
        public const string DefaultSeismicGradient = "(JS) S_Geoprobe_improved";
        public const string DefaultPropertyColorset = "(JS) Property";

        public const string ObjectFromCloud = "3D Object";
        public const string PDFFromCloud = "PDF";

        /// <summary>
        /// A plain float equality test against this value works only if the same float literal is
        /// what was stored.
        /// </summary>
        public const float InvalidValue = -999.25f; // some unlikely value to be in any project

        /// <summary>
        /// Each string must match the shader's property or keyword name exactly as written,
        /// including case and spelling; changing one side alone silently breaks the binding.
        /// </summary>
        public static class Shader
        {
            public const string NormalizedRange = "_NormalizedRange";
            public const string AbsoluteRange = "_AbsoluteRange";
            public const string ContourLines = "_ContourLines";
            public const string MainTexture = "_MainTex";
            public const string WireframeTexture = "_WireframeTexture";

            public const string BatchedColor = "_LanraTixColor";
            /// <summary>
            /// PropertyToID cannot run at compile time, so this is a static field rather than a
            /// const. Caching the int lets material setters skip hashing the string on every call.
            /// </summary>
            public static int BatchedColorID = UnityEngine.Shader.PropertyToID(BatchedColor);
            public const string CustomProperty = "_CustomProperty";
            public const string CustomProperty2 = "_CustomProperty2";
            public const string CoreProperties = "_CoreControls";
            public const string ColorSetProperty = "_ColorSetTex";
            public const string SeismicSmoothing = "_Smoothing";
            public const string WireframeFade = "_LineFade";
            public const string WireframeSize = "_WireframeSize";
            public const string WireframeProperty = "_WireframeProperty";
            public const string WireframeKeyword = "_WIREFRAME";
            public const string WireframeColorProperty = "_WireframeColor";
            public const string PolyLineSettings = "_OutlineEnabled";
            public const string BackgroundColor = "_BackgroundColor";
            public const string Opacity = "_Opacity";
            public const string ShadowStrength = "_ShadowStrength";
            public const string LightingIntensity = "_LightingIntesity";
            public const string LightingYAngle = "_LightingYAngle";
            public const string LogSize = "_Size";
            public const string VerticalScale = "_VerticalScale";
            public const string SeismicLookup = "_LookupTex";
            public const string TimeStep = "_TimeStep";
            public const string TimeStepRange = "_TimeStepRange";
            public const string PropertyTexture = "_PropertyTex";
            public const string PropertyTexture2 = "_PropertyTex2";
            public const string _KeywordTimeProperty = "_TIMEPROPERTY";
            public const string WireframeObjectSize = "_WireframeObjectSize";

            public const float DefaultContourLineCount = 10.01f;
        }
    }
}
