/*
 * Drives one well core in the scene: it creates its own material, shows a tiled placeholder until
 * the core image texture is loaded, then fades the texture in and rescales the mesh to fit it.
 * Zenject calls Construct first, which finds the labels and manipulation handler; SetItem must
 * then supply the WellCoreItem before Start runs Init. Update polls the texture state every
 * thirtieth frame, visibility changes load or release the texture under a per-instance Guid, and
 * project close or a rejected remote copy destroys the object.
 */
using Talneto.LanraTix.Geology.Core.Logic;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Zenject;
using Math = System.Math;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTix.Platform.Unity.Helpers;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Assets.Talneto.LanraTix.Platform.Unity.Utils;
using NaughtyAttributes;
using DG.Tweening;

namespace Talneto.LanraTix.Geology.Core.WellCores
{
    public class WellCoreItemBehaviour : MonoBehaviour, IProjectCloseHandler
    {
        #region Fields
        
        public WellCoreItem Item { get; private set; }

        public UIWellCoreLabels Labels { get; private set; }

        public MeshRenderer MeshRenderer { get; private set; }

        public WellCoreManipulationHandler ManipulationHandler { get; private set; }

        private ManipulationMediator m_manipulationMediator;
        /// <summary>
        /// When true, MeshScale keeps the unclamped X and Z, and CheckIsValidPickedCore asks the
        /// table tool whether this object may stay.
        /// </summary>
        public bool IsRemoteAndInit;

        private Vector3 m_originalMeshScale;
        /// <summary>
        /// X and Z are clamped to 0..0.15 unless IsRemoteAndInit is set, and Y is never clamped
        /// here; an original scale of (0.3, 2, 0.1) gives (0.15, 2, 0.1).
        /// </summary>
        public Vector3 MeshScale
        {
            get
            {
                return new Vector3()
                {
                    x = IsRemoteAndInit ? m_originalMeshScale.x : Mathf.Clamp(m_originalMeshScale.x, 0, m_maxXZ.x),
                    y = m_originalMeshScale.y,
                    z = IsRemoteAndInit ? m_originalMeshScale.z : Mathf.Clamp(m_originalMeshScale.z, 0, m_maxXZ.y),
                };
            }
        }

        /// <summary>
        /// Its x bounds the mesh X scale and its y bounds the Z scale.
        /// </summary>
        private Vector2 m_maxXZ = new Vector2(0.15f, 0.15f);

        public Logic.CoreObjectSurfaceHelper CoreSurfaceHelper;

        private IProjectService m_projectService;
        private IProjectLoadAndCloseEventsService m_projectLoadAndCloseService;
        private ISelectHoverService m_selectHoverService;
        private ApplicationType m_appType;
        private ICoreImageTextureHelperService m_textureHelper;
        private IDisplayService m_displayService;
        private BZProjectFactory m_factory;

        private DisplaySettings m_settings;
        private ShaderConfig m_shaderConfig;

        public int ProjectCloseCallbackIndex { get; }

        public Vector3 ManipulationOffset;
        /// <summary>
        /// Set once a load attempt finishes, even a failed one, and cleared only by
        /// UnloadImageItemTexture.
        /// </summary>
        private bool m_textureLoaded;
        private bool m_visible;
        /// <summary>
        /// Keeps LoadImageItemTexture from starting a second load while one is still awaiting.
        /// </summary>
        private bool m_loading;
        /// <summary>
        /// True while a fade sequence runs, so ReassignTexture will not start another.
        /// </summary>
        private bool m_texBusy;

        private bool m_init;

        public event Action OnObjectDestroyed;

        private Texture2D m_textureResult;
        private Material m_mat;

        [Header("Debug readonly.")]
        [Label("core item id")]
        [SerializeField] private string m_debugItemId;
        private float m_debugHORIOffset;

        /// <summary>
        /// Passed to the texture helper both when loading and when releasing, so the two calls
        /// refer to the same user.
        /// </summary>
        private Guid m_textureUser;
        private WellCoreTableTool m_wellCoreTable;
        private int m_updateInterval = 30;
        /// <summary>
        /// Randomized in Init, so the interval checks of many cores fall on different frames.
        /// </summary>
        private int m_updateCount = 0;

        private Sequence m_fadeTween;

        #endregion

        /// <summary>
        /// Requires a child WellCoreManipulationHandler whose Mesh carries a MeshRenderer, since
        /// TryGetManipulationHandler reads both without a null check.
        /// </summary>
        [Inject]
        public void Construct(
            IProjectService projectService,
            IProjectLoadAndCloseEventsService projectLoadAndCloseService,
            ISelectHoverService selectHoverService,
            ApplicationType appType,
            ICoreImageTextureHelperService textureHelper,
            DisplaySettings settings,
            IDisplayService displayService,
            IWellCoreTableTool wellCoreTable,
            ShaderConfig shaderConfig,
            BZProjectFactory factory)
        {
            m_projectService = projectService;
            m_projectLoadAndCloseService = projectLoadAndCloseService;
            m_selectHoverService = selectHoverService;
            m_appType = appType;
            m_textureHelper = textureHelper;
            m_settings = settings;
            m_displayService = displayService;
            m_wellCoreTable = wellCoreTable as WellCoreTableTool;
            m_shaderConfig = shaderConfig;
            m_factory = factory;

            TryGetLabels();
            TryGetManipulationHandler();
        }

        public void Start()
        {
            // Scaling uses the value from SetMeshScale through MeshScale; the collider's Y is also
            // capped at 1, so a mesh Y of 2.5 gives a collider Y of 1.
            Init();
            // Apply original scale after everything is initialized
            if (ManipulationHandler != null)
            {
                if (ManipulationHandler.Mesh != null)
                {
                    ManipulationHandler.Mesh.transform.localScale = MeshScale;
                }
                if (ManipulationHandler.ColliderMesh != null)
                {
                    ManipulationHandler.ColliderMesh.transform.localScale = new Vector3(MeshScale.x, Mathf.Clamp(MeshScale.y, 0, 1f), MeshScale.z);
                }
            }
        }

        private void Init()
        {
            // Runs once per instance and needs SetItem to have run already, because the material
            // name and placeholder tiling both read Item.
            if (m_init) return;
            m_init = true;

            m_updateCount = UnityEngine.Random.Range(0, m_updateInterval);

            m_textureUser = Guid.NewGuid();
            m_selectHoverService.OnObjectHoverEnter += OnHoverEnter;
            m_selectHoverService.OnObjectHoverExit += OnHoverExited;

            if (m_projectService.Project == null)
            {
                Talneto.LanraTix.Platform.Unity.Utils.DebugTools.LogWarning(" no project open.");
                // Unity destroys the object at the end of the frame, so the rest of Init still
                // runs.
                Destroy(gameObject);
            }

            AddWellCoreInfoPointLoader();

            m_mat = new Material(m_shaderConfig.CoreShader);
            m_mat.name = GetMaterialName();

            // Copies the enabled keywords of the existing shared material onto the new one, so its
            // shader keyword state carries over.
            LocalKeyword[] keyWords = MeshRenderer.sharedMaterial?.enabledKeywords;
            MeshRenderer.sharedMaterial = m_mat;
            m_mat.enabledKeywords = keyWords;
            // The placeholder goes on first; CheckTexture then starts a load if the core is
            // already visible.
            ApplyPlaceholderTexture(m_mat);
            CheckTexture();

            // Registration lets OnProjectClose destroy this core; OnDestroy unregisters it.
            m_projectLoadAndCloseService.Register(this);
        }

        public void SetMeshScale(Vector3 scale)
        {
            // Read through MeshScale in Start; ReassignTexture later replaces it with a scale
            // derived from the texture.
            m_originalMeshScale = scale;
        }

        public void Update()
        {
            if (!m_init) return;

            m_updateCount++;
            // Cheap once the placeholder is assigned, since ApplyPlaceholderTexture returns early
            // then.
            if (!m_textureLoaded) ApplyPlaceholderTexture(m_mat);
            // A counter started at 12 first reaches 30 after 18 frames, and then every 30 frames.
            if (m_updateCount >= m_updateInterval)
            {
                m_updateCount = 0;
                CheckTexture();
            }
            CheckIsValidPickedCore();
        }

        private void ApplyPlaceholderTexture(Material mat)
        {
            if (mat.mainTexture == m_settings.CoreLoadingTexture)
                return;

            mat.mainTexture = m_settings.CoreLoadingTexture;
            // Vertical tiling grows with the core's y size, so a core of y size 3 repeats the
            // placeholder three times as often along its length as a core of size 1.
            mat.mainTextureScale = m_settings.CoreLoadingTilingSize * new Vector2(1, Item.GetWellCoreSize().y);
        }

        private void CheckIsValidPickedCore()
        {
            // WellCoreTableItemBehaviour가 직접 관리하는 것은 Destroy 하면 안된다.
            if (transform.parent?.GetComponent<WellCoreTableItemBehaviour>())
                return;
            
            // A remote copy that the table tool no longer accepts removes itself.
            if (IsRemoteAndInit
                && !m_wellCoreTable.IsValidRemotedObject(this))
            {
                Destroy(gameObject);
                return;
            }
        }

        /// <summary>
        /// Once a texture is loaded, this restores the material if the renderer lost it and starts
        /// the fade while the placeholder still shows; otherwise it starts a load when the core is
        /// visible and none is pending. After a failed load the flag is set but the result is null,
        /// so the load started here returns at once until an unload clears the flag.
        /// </summary>
        private void CheckTexture()
        {
            if (m_textureLoaded && m_textureResult != null)
            {
                if (MeshRenderer.sharedMaterial == null)
                {
                    if (m_mat != null)
                    {
                        MeshRenderer.sharedMaterial = m_mat;
                    }
                    return;
                }

                Texture mainTexture = m_mat.mainTexture;

                if (mainTexture == null || mainTexture == m_settings.CoreLoadingTexture)
                {
                    ReassignTexture(m_mat);
                }
            }
            else if (m_visible && !m_loading)
            {
                LoadImageItemTextureVoid();
            }
        }

        public void SetItem(WellCoreItem item)
        {
            Item = item;

            // Reapplies the current visibility to the new item; on a first call m_visible is still
            // false, so nothing is loaded.
            OnItemVisible(m_visible);
            TryGetLabels();

            m_debugItemId = item.Image.ItemId;

            Labels?.SetCore(Item);

            if (ManipulationHandler != null)
                ManipulationHandler.SetLimit(Item.GetWellCoreSize().y);

            // The surface helper is created only once, bound to the first item's image; later
            // calls only rebind the offset callback.
            if (CoreSurfaceHelper == null)
                CoreSurfaceHelper = new Logic.CoreObjectSurfaceHelper(MeshRenderer, Item.Image, transform);

            CoreSurfaceHelper.GetHorizontalModelOffset = GetHorizontalModelOffset;
        }

        public float GetHorizontalModelOffset()
        {
            if (ManipulationHandler == null)
                return 0f;

            // A NormalizedPos of 0.5 gives 0, and 0.8 with a core length of 4 gives (0.8 - 0.5) *
            // (4 / 2) = 0.6.
            float offset = (ManipulationHandler.NormalizedPos - 0.5f) * (Item.GetWellCoreLength() / (float)2);

            m_debugHORIOffset = offset;

            return offset;
        }

        private void AddWellCoreInfoPointLoader()
        {
            // Keeps a single loader per game object.
            if (gameObject.GetComponent<WellCoreInfoPointLoader>())
                return;
            m_factory.AddComponent<WellCoreInfoPointLoader>(gameObject);
        }

        private void TryGetManipulationHandler()
        {
            ManipulationHandler = GetComponentInChildren<WellCoreManipulationHandler>(true);
            MeshRenderer = ManipulationHandler.Mesh.GetComponent<MeshRenderer>();
        }

        /// <summary>
        /// As async void, callers do not wait for the load. Hiding releases the texture at once
        /// even while a load is pending, and that load then sees m_visible false and releases its
        /// own result.
        /// </summary>
        public async void OnItemVisible(bool visible)
        {
            m_visible = visible;

            if (visible)
            {
                await LoadImageItemTexture();
            }
            else
            {
                UnloadImageItemTexture();
            }
        }

        private void UnloadImageItemTexture()
        {
            // Nothing to release when no load has finished and no texture is held.
            if (!m_textureLoaded && m_textureResult == null) return;
            m_textureResult = null;
            m_textureLoaded = false;
            m_textureHelper?.RemoveTextureUser(Item.Image, true, m_textureUser);

            if (Labels != null)
                Labels.SetLoading(false);
        }

        private async void LoadImageItemTextureVoid()
        {
            await LoadImageItemTexture();
        }

        private async Task LoadImageItemTexture()
        {
            if (Item == null) return;
            if (m_loading) return;
            m_loading = true;

            // A loaded texture is reapplied instead of loaded again; after a failed load the
            // result is null, so the placeholder stays.
            if (m_textureLoaded)
            {
                if (m_textureResult != null)
                {
                    ReassignTexture(m_mat);
                }
                m_loading = false;
                return;
            }

            Labels.SetLoading(true);

            try
            {
                // On failure the error is logged, m_textureResult stays unassigned, and the
                // attempt still counts as loaded below.
                m_textureResult = await m_textureHelper.GetCoreImage(Item.Image, m_textureUser);
            }
            catch (Exception e)
            {
                Debug.LogError("failed to load texture: " + e);
            }

            m_textureLoaded = true;

            Labels.SetLoading(false);
            m_loading = false;

            // Releases the result if the core was hidden or destroyed while the load was pending.
            if (!m_visible || this == null)
                UnloadImageItemTexture();
        }

        private string GetMaterialName()
        {
            return string.Format("{0}_{1}", Item.Image.Name, Item.Image.Format);
        }

        private bool ReassignTexture(Material mat)
        {
            // Returns false without changes when there is no material or a fade is already
            // running.
            if (mat == null || m_texBusy)
                return false;

            m_texBusy = true;

            // Killing with complete set to false stops the previous sequence where it is and runs
            // its OnKill callback.
            if (m_fadeTween != null) m_fadeTween.Kill(false);
            m_fadeTween = DOTween.Sequence();
            // If the sequence is killed before it finishes, the color goes back to white and the
            // busy flag clears, so a later reassign is not blocked.
            m_fadeTween.OnKill(() =>
            {
                // clearing more definitively
                m_displayService.SetColor(MeshRenderer, Color.white);
                m_texBusy = false;
            });

            // The fade dims to 0.75 grey over 0.3 s, swaps in the texture with tiling reset to 1
            // at the dimmest point, then returns to white over 0.2 s, for 0.5 s in all.
            m_fadeTween.Append(FadeColor(new Color(0.75f, 0.75f, 0.75f, 1f), 0.3f).SetEase(Ease.InOutQuad));
            m_fadeTween.AppendCallback(() =>
            {
                mat.mainTexture = m_textureResult;
                mat.mainTextureScale = Vector2.one;
            });
            m_fadeTween.Append(FadeColor(Color.white, 0.2f));
            m_fadeTween.AppendCallback(() =>
            {
                m_texBusy = false;
            });

            // The mesh is rescaled at once to fit the texture, about 0.3 s before the texture
            // itself is swapped in.
            m_originalMeshScale = ICoreImageUtils.ScaleCoreToTextureWidth(Item.Image, m_textureResult);

            MeshRenderer.transform.localScale = MeshScale;
            //y값이 clamp되어 메시와 다를 수 있어서 다시 설정
            ManipulationHandler.ColliderMesh.transform.localScale
                = new Vector3(MeshScale.x, Mathf.Clamp(MeshScale.y, 0, 1f), MeshScale.z);

            return true;
        }

        private DG.Tweening.Core.TweenerCore<Color, Color, DG.Tweening.Plugins.Options.ColorOptions> FadeColor(Color endColor, float time)
        {
            // this is a little abstract, but with this, you can use DOTween to control the texture alpha, not
            // the whole cylinder.
            return DOTween.To(
                () => m_displayService.GetColor(MeshRenderer),
                x => m_displayService.SetColor(MeshRenderer, x),
                endColor,
                time
            );
        }

        private void TryGetLabels()
        {
            if (Labels != null) return;
            Labels = GetComponentInChildren<UIWellCoreLabels>(true);
        }

        /// <summary>
        /// The hover service raises events for every hovered object, so this reacts only when the
        /// hit object is a direct child of this core.
        /// </summary>
        public void OnHoverEnter(HitEventData hitEventData)
        {
            if (hitEventData.TargetObject != null
                && hitEventData.TargetObject.transform.parent != null
                && hitEventData.TargetObject.transform.parent.gameObject == gameObject)
            {
                Labels?.ShowInfo(true);
            }
        }
        private void OnHoverExited(HitEventData hitEventData)
        {
            if (hitEventData.TargetObject != null
                && hitEventData.TargetObject.transform.parent != null
                && hitEventData.TargetObject.transform.parent.gameObject == gameObject)
            {
                Labels?.ShowInfo(false);
            }
        }

        private void OnDestroy()
        {
            m_selectHoverService.OnObjectHoverEnter -= OnHoverEnter;
            m_selectHoverService.OnObjectHoverExit -= OnHoverExited;

            // Listeners are notified before the texture is released.
            OnObjectDestroyed?.Invoke();

            UnloadImageItemTexture();

            // m_projectService is set only in Construct, so unregistering is skipped if injection
            // never ran.
            if (m_projectService != null)
            {
                m_projectLoadAndCloseService.UnRegister(this);
            }
        }

        public void OnProjectClose()
        {
            // Destroying runs OnDestroy, which unhooks the hover events and releases the texture.
            Destroy(gameObject);
        }
    }
}
