/*
 * Maps a fixed list of fifteen viseme blend-shape names to indices on the head mesh and applies
 * incoming weight arrays to them. Start resolves the indices once. SetBlendShapeValues does
 * nothing until that succeeds, and it expects values in the same order as the name list.
 */
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Face {
    public class FaceController : MonoBehaviour {
        public SkinnedMeshRenderer HeadRenderer;
        
        // must be in this order!
        readonly string[] m_blendShapeNames = {
            "sil",
            "pp",
            "ff",
            "TH",
            "dd",
            "kk",
            "CH",
            "ss",
            "nn",
            "rr",
            "AA",
            "EE",
            "IH",
            "OH",
            "OU"
        };

        /// <summary>
        /// Parallel to the name array, holding -1 for any name the mesh lacks.
        /// </summary>
        private int[] m_indices;

        private bool m_isSetup;

        public void Start() {
            SetupShapes();
        }

        private void SetupShapes() {
            if (HeadRenderer == null) {
                Debug.LogError("Head renderer not set");
                return;
            }

            var mesh = HeadRenderer.sharedMesh;

            if (mesh == null) {
                Debug.LogError("Head renderer has no mesh");
                return;
            }

            m_indices = new int[m_blendShapeNames.Length];

            // A missing shape only logs a warning, so setup still completes and that slot keeps
            // -1.
            for (var index = 0; index < m_blendShapeNames.Length; index++) {
                m_indices[index] = mesh.GetBlendShapeIndex(m_blendShapeNames[index]);

                if (m_indices[index] == -1) {
                    Debug.LogWarning("Blend shape " + m_blendShapeNames[index] + " not found.");
                }
            }

            m_isSetup = true;
        }

        public void SetBlendShapeValues(float[] vals) {
            if (!m_isSetup) {
                return;
            }

            // The length must equal the fifteen names, which matches FaceNetworkModel.IndexSize.
            // An array of any other length is dropped whole.
            if (vals.Length != m_indices.Length) {
                Debug.LogWarning("Indices and input length not the same.");
                return;
            }

            for (int i = 0; i < m_indices.Length; i++) {
                HeadRenderer.SetBlendShapeWeight(m_indices[i], vals[i]);
            }
        }
    }
}
