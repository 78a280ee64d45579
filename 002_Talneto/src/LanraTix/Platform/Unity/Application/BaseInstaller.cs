using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Unity.DefectsReporter;
using Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools;
using Assets.Talneto.LanraTixPlatform.Geology.Unity.Services;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.Services;
using Talneto.LanraTix.Geology.Demo;
using Talneto.LanraTix.Geology.Unity.Application;
using Talneto.LanraTix.Platform.Core.Cloud.Services;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Systems.ContextMenus;
using Talneto.LanraTix.Platform.Systems.TimeAnimations;
using Talneto.LanraTix.Platform.Unity.Compass.Services;
using Talneto.LanraTix.Platform.Unity.Configurations;
using Talneto.LanraTix.Platform.Unity.DisplaySettings;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.FirstTimeUser;
using Talneto.LanraTix.Platform.Unity.InformationPoints;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Presentation;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using Talneto.LanraTix.Platform.Unity.RoomStates.Service;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTix.Platform.Unity.ViewModelAdmin;
using Talneto.LanraTix.Platform.Unity.Windows;
using Talneto.LanraTix.Systems.Probe;
using Talneto.LanraTix.Systems.Tooltip;
using Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts.Services;
using Talneto.LanraTixPlatform.Platform.Unity.Services;
using Talneto.LanraTixPlatform.Systems.Colocation;
using Talneto.LanraTixPlatform.Systems.InputSystem;
using Talneto.LanraTixPlatform.Systems.MenuPanels.Teleportation;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using Talneto.LanraTixPlatform.Systems.ProjectLoading;
using Talneto.LanraTixPlatform.Systems.ServerSelection;
using Talneto.LanraTixPlatform.Systems.WebView;
using NaughtyAttributes;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Unity.Application
{
    /// <summary>
    /// The Installer that injects all the dependencies into the application globally.
    /// </summary>
    public class BaseInstaller : MonoInstaller
    {
        [SerializeField] LanraTixPrefabsConfiguration m_prefabs;
        [SerializeField] LanraTixImagesConfiguration m_images;
        [SerializeField] PhotonLobby m_networkLobbyCallbacks;
        [SerializeField] SceneReferences m_sceneReferences;

        [Expandable] public ApplicationScriptables Scriptables;

        [Expandable] public ApplicationConfiguration appConfigEditor;
        [Expandable] public ApplicationConfiguration appConfigDev;
        [Expandable] public ApplicationConfiguration appConfigProd;

        public override void InstallBindings()
        {
            // Registers this container in the global service registry before any binding is made.
            // OnDestroy removes the same container again, so these two calls must stay paired.
            ServiceContainer.Instance.AddContainer(Container);

            // Unassigned slots are skipped, whether in the Scriptables list or a null application
            // configuration, so an empty slot never reaches FromInstance.
            var scriptableObjects = GetScriptableObjects().Where(s => s != null);

            foreach (var so in scriptableObjects)
            {
                // Binds by the runtime type, not ScriptableObject, so consumers can inject the
                // concrete asset type or any interface it implements.
                var type = so.GetType();
                // AsSingle per type: two assets of the same concrete type in the list would
                // produce conflicting bindings for that type.
                Container.BindInterfacesAndSelfTo(type).FromInstance(so).AsSingle().NonLazy();
            }

            // Scene objects must be assigned in the inspector. The component-based services below
            // attach themselves to this object's GameObject.
            Container.Bind<SceneReferences>().FromInstance(m_sceneReferences).AsSingle().NonLazy();

            // The service is created as a component added to the SceneReferences GameObject, so it
            // shares that object's lifetime and is injected by the container on creation.
            Container
                .BindInterfacesAndSelfTo<INavigationService>()
                .FromMethod(a => Container
                    .InstantiateComponent<NavigationService>(m_sceneReferences.gameObject))
                .AsSingle()
                .NonLazy();

            Container
                .BindInterfacesAndSelfTo<ICrossSectionUpdateService>()
                .FromMethod(a => Container
                    .InstantiateComponent<CrossSectionUpdateService>(m_sceneReferences.gameObject))
                .AsSingle()
                .NonLazy();

            Container
                .BindInterfacesAndSelfTo<IGameObjectLoadingService>()
                .FromMethod(a => Container
                    .InstantiateComponent<GameObjectLoadingService>(m_sceneReferences.gameObject))
                .AsSingle()
                .NonLazy();

            // The lobby callbacks come from the serialized scene instance rather than a new
            // object, so the Photon callbacks already wired in the scene are the ones that get
            // injected.
            Container
                .BindInterfacesAndSelfTo<PhotonLobby>()
                .FromInstance(m_networkLobbyCallbacks)
                .AsSingle()
                .NonLazy();

            // GetOrCreate runs here at install time, not when the binding is first resolved, so
            // the helper exists before any service asks for it.
            Container.Bind<IUnityThreadHelperService>().FromInstance(UnityThreadHelperService.GetOrCreate()).AsSingle()
                .NonLazy();

            // Unless noted otherwise, every service below is NonLazy. It is constructed when the
            // container starts, even if nothing injects it.
            Container.BindInterfacesAndSelfTo<DeviceSettingsService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<MemoryService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<UnitSystemService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<DebugLogService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<DefectReporterMetaDataService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<HoloWindowService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<CommandBus>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<LanraTixCloudService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<PhotonConnectionService>().AsSingle().NonLazy();

            // Not NonLazy, so this collection is created only when something first requests it.
            Container.BindInterfacesAndSelfTo<UserDefinedLoginServerCollection>().AsSingle();

            Container.BindInterfacesAndSelfTo<LoadingPermissionService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<CollaborationService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<PlayerService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<SignInService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<UIBlockService>().AsSingle().NonLazy();

            // Lazy like the server collection: start-up logic in its constructor runs only once a
            // consumer resolves it.
            Container.BindInterfacesAndSelfTo<StartUpService>().AsSingle();

            // Lazy: constructed on first injection rather than at container start.
            Container.BindInterfacesAndSelfTo<UserSessionService>().AsSingle();

            Container.BindInterfacesAndSelfTo<ProjectLoadAndCloseEventsService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<ProjectOpenAndCloseService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<RoomSyncService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<ProjectService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<GameObjectConnectionService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<DemoMetaDataProviderService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<LicenseRightsService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<UserProjectPermissionsService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<InformationPointService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<InfoPointContentService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<CoreImageTextureHelperService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<DialogPanelService>().AsSingle().NonLazy();

            // Prefab and image configurations are bound from the serialized fields. If the same
            // asset were also in the Scriptables list, its type would be bound twice.
            Container.BindInterfacesAndSelfTo<LanraTixPrefabsConfiguration>().FromInstance(m_prefabs).AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<LanraTixImagesConfiguration>().FromInstance(m_images).AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<ResourcesService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<ProjectImageLoadingService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<ScalingService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<MappingService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<AdminGameObjectService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<SelectHoverService>().AsSingle().NonLazy();

            // Qualified with the Services namespace to pick this MovementService type by name.
            Container.BindInterfacesAndSelfTo<Services.MovementService.MovementService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<Control3DService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<InputService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<PlacementService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<DatasetService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<ProgressMonitorService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<IdService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<SerializationRegistrationService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<SessionService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<AdminViewModelRegistrationService>().AsSingle().NonLazy();

            // Lazy: the factory is built only when a consumer first needs it.
            Container.BindInterfacesAndSelfTo<AdminGameObjectFactory>().AsSingle();

            Container.BindInterfacesAndSelfTo<AdminViewModelContainer>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<InspectorService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<DisplaySettingsRegistrationService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<ProjectListLoader>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<ContextMenuRequestService>().AsSingle().NonLazy();

            // A factory binding, not a single instance. Each Create call builds a new
            // ContextMenuBase through PrefabFactory from the prefab passed in.
            Container.BindFactory<ContextMenuBase, ContextMenuBase,
                ContextMenuBase.Factory>().FromFactory<PrefabFactory<ContextMenuBase>>();

            Container.BindInterfacesAndSelfTo<FocusSelectableService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<TooltipService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<ProbeService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<WebViewService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<CompassService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<ToolService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<SerializationService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<ViewModelResetService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<SerializationCloudService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<RepositoryItemExistCheckerService>().AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<SerializationManager>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<CommandSerializationService>().AsSingle().NonLazy();

            // Bound to the interface only, so CommandBusWithSync itself cannot be injected by its
            // concrete type, unlike the BindInterfacesAndSelfTo bindings.
            Container.Bind<ICommandBusWithSync>().To<CommandBusWithSync>().AsSingle().NonLazy();

            // Same as above: only ICommandStackServiceWithSync resolves to this instance.
            Container.Bind<ICommandStackServiceWithSync>().To<CommandStackServiceWithSync>().AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<GenericCommandDataService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<ProjectContentService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<WellCorePopUpService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<HoloWindowItemService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<MicrophoneAudioRecordingService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<RoomStateService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<ExplorerService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<PresentationRoomStateMetaService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<DisablePresentationVoiceService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<PresentationSetupService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<PresentationAudioService>().AsSingle().NonLazy();
            
            Container.BindInterfacesAndSelfTo<PresentationImageService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<PresentationCollaborationService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<RoomLayoutService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<CommandStackService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<PointerService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<DebugService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<FirstTimeUserService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<GenericPopupService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<TimeStepAnimationToolPanelService>().AsSingle().NonLazy();

            // Lazy: the animation service is created on first request.
            Container.BindInterfacesAndSelfTo<TimeAnimationService>().AsSingle();

            Container.BindInterfacesAndSelfTo<ProjectLoadingService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<WorldTransitionResetGeoModelSerializationService>().AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<WorldTransitionSerializationService>().AsSingle().NonLazy();
            
            Container.BindInterfacesAndSelfTo<TeleportationService>().AsSingle().NonLazy();

            // Fully qualified to select the colocation service from the Colocation namespace by
            // name.
            Container.BindInterfacesAndSelfTo<Talneto.LanraTixPlatform.Systems.Colocation.ColocationService>().AsSingle().NonLazy();
        }

        /// <summary>
        /// Collects the scriptable objects to bind, including the selected application configuration.
        /// </summary>
        private IEnumerable<ScriptableObject> GetScriptableObjects()
        {
            // The editor configuration is bound in the editor, the dev configuration in development
            // builds, and the production configuration otherwise.
#if UNITY_EDITOR
            var appConfig = appConfigEditor;
#elif DEVELOPMENT_BUILD
            var appConfig = appConfigDev;
#else
            var appConfig = appConfigProd;
#endif
            // ToList copies the serialized list, so adding the configuration does not change the
            // list stored on the ApplicationScriptables asset.
            var scriptableObjects = Scriptables.scriptableObjects.ToList();
            scriptableObjects.Add(appConfig);
            return scriptableObjects;
        }

        /// <summary>
        /// Unity calls this when the installer's GameObject is destroyed. Removing the container
        /// keeps the global registry from holding a container whose scene objects are gone.
        /// </summary>
        public void OnDestroy()
        {
            ServiceContainer.Instance.RemoveContainer(Container);
        }
    }
}
