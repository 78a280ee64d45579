using System;
using System.Linq;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTixPlatform.Platform.Unity.Extensions;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using UnityEngine;
using Talneto.LanraTix.Platform.Core.Services;


namespace Talneto.LanraTix.Platform.Unity.Meshes
{
    /// <summary>
    /// Keeps three meshes: the one drawn by the MeshFilter, and the ones for collider and outline,
    /// which may be lighter simplified copies.
    /// </summary>
    [RequireComponent(typeof(MeshFilter))]
    public class MeshHandler : MonoBehaviour
    {
        public bool UseInvisibleMeshesForOutline;
        public bool UseColliderMeshForOutline;
        public bool IndependentColliderMesh;

        public bool IsGeneratingMesh { get; private set; }
        public bool IsSkinnedMesh { get; private set; }

        public bool IsWireframeMesh { get; private set; }
        public bool MeshIsVisible => m_meshRenderer != null && m_meshRenderer.enabled;

        public bool AllowSimplify = true;

        private MeshFilter m_meshFilter;
        private MeshCollider m_meshCollider;

        [SerializeField] private Mesh m_meshForRendering;
        [SerializeField] private Mesh m_meshForCollider;
        [SerializeField] private Mesh m_meshForOutline;

        private MeshSettings m_meshSettings;

        private MeshRenderer m_meshRenderer;

        private bool m_is3DObjectHolowindow;

        private ManipulationMediator[] m_manipulationMediators;

        public event Action<Mesh> OnMeshForRenderingChanged;
        public event Action<Mesh> OnMeshForColliderChanged;
        public event Action<Mesh> OnMeshForOutlineChanged;

        public Mesh MeshForRendering
        {
            get => m_meshForRendering;
            private set
            {
                // Returns early on an unchanged mesh so listeners only hear about real changes;
                // the filter is updated before the event fires.
                if (m_meshForRendering == value) return;

                m_meshForRendering = value;
                m_meshFilter.sharedMesh = m_meshForRendering;
                OnMeshForRenderingChanged?.Invoke(m_meshForRendering);
            }
        }
        public Mesh MeshForCollider
        {
            get => m_meshForCollider;
            private set
            {
                if (m_meshForCollider == value) return;

                m_meshForCollider = value;

                // The collider only receives a non-null mesh with at least one vertex; otherwise
                // it keeps its previous sharedMesh while the field and event still take the new
                // value.
                if (m_meshCollider && m_meshForCollider != null && m_meshForCollider.vertices.Any())
                    m_meshCollider.sharedMesh = m_meshForCollider;

                OnMeshForColliderChanged?.Invoke(m_meshForCollider);
            }
        }

        public Mesh MeshForOutline
        {
            get
            {
                // Gives null while simplification runs and, unless UseInvisibleMeshesForOutline is
                // set, while the renderer is missing or disabled.
                if (IsGeneratingMesh) return null;
                if (!UseInvisibleMeshesForOutline && !MeshIsVisible) return null;
                return m_meshForOutline;
            }
            private set
            {
                if (m_meshForOutline == value) return;

                m_meshForOutline = value;

                // Every OutlineHandler up the hierarchy is marked dirty so it rebuilds from the
                // new mesh.
                var outlines = GetComponentsInParent<OutlineHandler>();
                foreach (var o in outlines)
                {
                    o.MarkOutlinesDirty();
                }
                OnMeshForOutlineChanged?.Invoke(m_meshForOutline);
            }
        }

        private void Awake()
        {
            m_meshSettings = ServiceContainer.Instance.GetService<MeshSettings>();
            m_meshFilter = GetComponent<MeshFilter>();
            m_meshCollider = GetComponent<MeshCollider>();
            m_meshRenderer = GetComponent<MeshRenderer>();
            // Inactive parents count too; the result is passed to the simplifier as its
            // inconsistency-check flag.
            m_is3DObjectHolowindow = GetComponentInParent<Model3DContainer>(true) != null;
        }

        private void Start()
        {
            SetIsSkinnedMesh();
            SetIsWireframeMesh();
            // Mediators are cached so OnDestroy removes colliders from the same set that received
            // them here.
            m_manipulationMediators = gameObject.GetComponentsInParent<ManipulationMediator>(true);
            foreach (var mediator in m_manipulationMediators)
            {
                mediator.AddColliders(GetComponentsInChildren<Collider>(true));
            }
        }

        private void OnDestroy()
        {
            if (m_manipulationMediators != null)
            {
                foreach (var mediator in m_manipulationMediators)
                {
                    mediator.RemoveColliders(GetComponentsInChildren<Collider>(true));
                }
            }
        }

        private void SetIsSkinnedMesh()
        {
            if (TryGetComponent<SkinnedMeshRenderer>(out var skinned))
            {
                IsSkinnedMesh = true;
                // Skinned meshes use one mesh for all three roles and are never simplified,
                // because Update returns early for them.
                MeshForRendering = MeshForCollider = MeshForOutline = skinned.sharedMesh;
            }
        }

        private void SetIsWireframeMesh()
        {
            // The name check ignores case, so "WireFrame_Grid" matches; wireframes get no collider
            // or outline mesh.
            if(gameObject.name.ToLower().Contains("wireframe"))
            {
                IsWireframeMesh = true;
                MeshForCollider = null;
                MeshForOutline = null;
            }
        }

        private void Update()
        {
            if (m_meshFilter == null) return;
            if (IsSkinnedMesh) return;
            if (IsWireframeMesh) return;

            //Utilizing Unity default Mesh from the mesh filter when its simplified is not allowed because of the following: For example: When Zenject is injecting meshes from Scriptable objects,
            //they would be overwritten with the simplified mesh, even though we dont want that, and would cause undesired results like in the file explorer IconLoader.cs.
            if (MeshForRendering != m_meshFilter.sharedMesh)
            {
                MeshForRendering = m_meshFilter.sharedMesh;
                IsGeneratingMesh = false;

                if(AllowSimplify)
                {
                    // Clearing these first makes MeshForOutline give null until the new simplified
                    // or full meshes are assigned.
                    MeshForCollider = null;
                    MeshForOutline = null;

                    HandleMeshSimplify();
                }
                else
                {
                    UpdateAssignedMeshes();
                }
            }

            // When the outline follows the collider, a change made elsewhere to the collider's
            // sharedMesh re-syncs the assigned meshes.
            if (UseColliderMeshForOutline)
            {
                if (MeshForCollider != m_meshCollider.sharedMesh)
                    UpdateAssignedMeshes();
            }
        }

        private async void HandleMeshSimplify()
        {
            if (MeshForRendering == null)
            {
                return;
            }

            // Simplify the mesh if it is above the minimum amount of vertices.
            if (MeshForRendering.vertexCount > m_meshSettings.MinVertexCountForSimplifyMesh && AllowSimplify)
            {
                var simplifier = gameObject.GetOrAddComponent<MeshSimplifier>();

                var simplificationOptions = UnityMeshSimplifier.SimplificationOptions.Default;
                simplificationOptions.PreserveBorderEdges = true;

                // Set before awaiting so outline consumers see null during the background work.
                IsGeneratingMesh = true;

                await simplifier.SimplifyMeshAsync(MeshForRendering, simplificationOptions, OnMeshSimplificationComplete, m_is3DObjectHolowindow);
            }
            else
            {
                UpdateAssignedMeshes();
            }
        }

        private void UpdateAssignedMeshes()
        {
            // With IndependentColliderMesh the collider keeps whatever mesh it already has;
            // otherwise it reuses the rendered mesh.
            MeshForCollider = IndependentColliderMesh ? m_meshCollider?.sharedMesh : MeshForRendering;
            MeshForOutline = UseColliderMeshForOutline ? MeshForCollider : MeshForRendering;
        }

        private void OnMeshSimplificationComplete(MeshSimplifyCallback meshCallback)
        {
            //Check if meshCallback.OriginalMesh is the same as MeshForRendering. This is to avoid the following situation: When a user is un grouping a file explorer folder, at the time the
            //{MinimizeMaximaztionButton.Minimize} is invoked, a matterport scan with a name gets injected. Then over time which is a lot of time, the scan gets simplified in The background
            //with the name.. Then after a while when the user is again grouping a folder, the scan shows for a second and then gets assigned a simplified mesh and clears out the proper scan.
            if (meshCallback.OriginalMesh != MeshForRendering) return;

            // Mesh could be destroyed by the time its simplified (not written the correct (!null) destroy conditions).
            if (this == null) return;

            // Cleared before the success check so a failed simplification still releases the
            // outline, falling back to the full meshes.
            IsGeneratingMesh = false;

            if(!meshCallback.IsSucces)
            {
                DebugTools.Log(meshCallback.ErrorMessage);
                UpdateAssignedMeshes();
                return;
            }

            MeshForCollider = IndependentColliderMesh ? m_meshCollider?.sharedMesh : meshCallback.SimplifiedMesh;
            MeshForOutline = meshCallback.SimplifiedMesh;
        }
    }
}
