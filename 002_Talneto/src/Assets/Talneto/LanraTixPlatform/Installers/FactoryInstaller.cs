/*
 * Registers the Zenject bindings for scene-level factories and updaters. The updaters and
 * connection are transient, so each resolve builds a new instance. Most factories instantiate a
 * prefab assigned in the inspector and return the requested component from the copy. The remaining
 * factories either delegate to custom factory classes or construct plain objects. Because the
 * prefab bindings read the serialized fields inside InstallBindings, those fields must be assigned
 * in the inspector before the installer runs.
 */
using Assets.Talneto.LanraTixPlatform.Systems.InformationPoints;
using Assets.Talneto.LanraTixPlatform.Geology.Unity.Viewer.Updaters;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.Label;
using Talneto.LanraTix.Geology.Unity.Viewer.Updater;
using Talneto.LanraTix.Geology.Unity.Viewer.Updaters;
using Talneto.LanraTix.Platform.MRTK.UIControl.PopUpPanels.Textures;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.PopUps;
using Talneto.LanraTix.Platform.Unity.UIControl.PopUpPanels;
using Talneto.LanraTixPlatform.Systems.MenuPanels.ProjectsPanel.Scripts.Filters;
using Talneto.LanraTixPlatform.Systems.MenuPanels.SessionPanel;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using Talneto.LanraTixPlatform.UIAssets.Scripts;
using Zenject;

namespace Assets.Talneto.LanraTixPlatform.Installers
{
    using UnityEngine;

    public class FactoryInstaller : MonoInstaller
    {
        /// <summary>
        /// Asset holder for prefabs; only its WellCoreLabelCollectionHelperAsset is read below.
        /// </summary>
        [SerializeField]
        private GameObjectFactoryAssets m_gameObjectFactoryAssets;

        /// <summary>
        /// Prefab source for the factory bound on the ActiveFilterButton line. The same pattern
        /// holds for every serialized field below.
        /// </summary>
        [SerializeField]
        private ActiveFilterButton m_activeFilterButton;

        [SerializeField]
        private Participant m_participantPrefab;

        [SerializeField]
        private CollapsableAdmin m_collapsableAdmin;

        [SerializeField]
        private CollapsableViewModel m_collapsableViewModel;

        [SerializeField]
        private ViewModelCollection m_viewModelCollection;

        [SerializeField]
        private ViewModelExplorerItem m_viewModelItem;

        [SerializeField]
        private FileAdminEntry m_fileAdminEntry;

        [SerializeField]
        private CloudItemCollection m_cloudItemCollection;

        [SerializeField]
        private global::Talneto.LanraTixPlatform.UIAssets.Scripts.ExpandableDivider m_expandableDivider;

        [SerializeField]
        private Assets.Talneto.LanraTixPlatform.Systems.InformationPoints.ContentButton m_contentButton;

        public override void InstallBindings()
        {
            // AsTransient gives every injection point its own new updater rather than a shared
            // one.
            Container.Bind<GeoRefImageGameObjectUpdater>().AsTransient();
            Container.Bind<SurfaceViewModelConnection>().AsTransient();
            Container.Bind<SurfaceGameObjectUpdater>().AsTransient();
            Container.Bind<GeoTargetGameObjectUpdater>().AsTransient();
            Container.Bind<SeismicLine2DGameObjectUpdater>().AsTransient();
            Container.Bind<CoreLogGameObjectUpdater>().AsTransient();

            // FromComponentInNewPrefab instantiates a copy of the prefab on each Create and
            // returns that copy's WellCoreLabelCollectionHelper component.
            Container.BindFactory<WellCoreLabelCollectionHelper, WellCoreLabelCollectionHelper.Factory>()
                .FromComponentInNewPrefab(m_gameObjectFactoryAssets.WellCoreLabelCollectionHelperAsset);

            // Create(ProjectFilter) passes the filter as an injectable argument to the newly
            // instantiated button.
            Container.BindFactory<ProjectFilter, ActiveFilterButton, ActiveFilterButton.Factory>()
                .FromComponentInNewPrefab(m_activeFilterButton);

            // Each Participant is created from a string argument, which is injected into the new
            // prefab instance.
            Container.BindFactory<string, Participant, Participant.Factory>()
                .FromComponentInNewPrefab(m_participantPrefab);

            Container.BindFactory<CollapsableAdmin, CollapsableAdmin.Factory>()
                .FromComponentInNewPrefab(m_collapsableAdmin);

            Container.BindFactory<FileAdminEntry, FileAdminEntry.Factory>()
                .FromComponentInNewPrefab(m_fileAdminEntry);

            Container.BindFactory<CloudItemCollection, CloudItemCollection.Factory>()
                .FromComponentInNewPrefab(m_cloudItemCollection);

            Container.BindFactory<CollapsableViewModel, CollapsableViewModel.Factory>()
                .FromComponentInNewPrefab(m_collapsableViewModel);

            Container.BindFactory<ViewModelCollection, ViewModelCollection.Factory>()
                .FromComponentInNewPrefab(m_viewModelCollection);

            Container.BindFactory<ViewModelExplorerItem, ViewModelExplorerItem.Factory>()
                .FromComponentInNewPrefab(m_viewModelItem);


            Container.BindFactory<ExpandableDivider, ExpandableDivider.Factory>()
                .FromComponentInNewPrefab(m_expandableDivider);

            Container
                .BindFactory<ContentButton, ContentButton.Factory>()
                .FromComponentInNewPrefab(m_contentButton);

            // The ContentContainer argument is handed to PrefabFactory<ContentContainer>, and that
            // class decides how the new container is produced from it.
            Container.BindFactory<ContentContainer, ContentContainer, ContentContainer.Factory>().FromFactory<PrefabFactory<ContentContainer>>();

            // BZProjectFactory serves as both the placeholder factory and its own implementation:
            // it takes an Object and yields a GameObject.
            Container.BindFactory<Object, GameObject, BZProjectFactory>().FromFactory<BZProjectFactory>();

            // Each call builds a new WellCorePopUpFactory, with the WellCorePopUp argument
            // available to its constructor.
            Container.BindFactory<WellCorePopUp, WellCorePopUpFactory, WellCorePopUpFactory.Factory>().AsTransient();
            // AsSingle makes every consumer share one WellCoreTextureFactory.
            Container.Bind<WellCoreTextureFactory>().AsSingle();
            
            // The global prefix is required. Inside this namespace, Talneto would otherwise
            // resolve to Assets.Talneto.
            Container.BindFactory<
                    global::Talneto.LanraTix.Platform.Unity.Presentation.Scripts.LocalPresentationImporter,
                    global::Talneto.LanraTix.Platform.Unity.Presentation.Scripts.LocalPresentationImporter.Factory>();
            
            // With no From method given, both importer factories build their objects through
            // constructor injection.
            Container.BindFactory<
                    global::Talneto.LanraTix.Platform.Unity.Presentation.Scripts.CloudPresentationImporter,
                    global::Talneto.LanraTix.Platform.Unity.Presentation.Scripts.CloudPresentationImporter.Factory>();
        }
    }
}
