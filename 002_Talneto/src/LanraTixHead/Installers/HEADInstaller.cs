/*
 * Registers the head application's services in the Zenject container. InstallBindings first binds
 * each non-null scriptable object from the serialized Scriptables list under its own runtime type
 * and interfaces. It then binds the settings service, a fixed set of services, and finally the
 * world-transition and microphone services. Every binding here is a NonLazy singleton, so each
 * object is created when the container is built, not on first injection.
 */
using Talneto.LanraTixHead.Scripts.Controllers;
using Talneto.LanraTix.Platform.Systems.MenuPanels;
using Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel;
using Talneto.LanraTix.Platform.Unity.Services;
using Zenject;
using Talneto.LanraTix.Platform.HEAD.Services;
using Talneto.LanraTix.HEAD.WorldTransition;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixHead.Systems.BlackFade;
using Talneto.LanraTix.HEAD.Systems.ControllerInput;
using Talneto.LanraTixHead.Systems.UIAura.Scripts.Services;
using Talneto.LanraTixHead.Systems.XR.Scripts;
using Talneto.LanraTix.Platform.HEAD.Microphone;
using NaughtyAttributes;
using System.Linq;
using Talneto.LanraTixHead.Systems.ProjectLoading;
using Talneto.LanraTixPlatform.Platform.Unity.Services;
using UnityEngine;

namespace Talneto.LanraTixHead.Installers
{
    public class HEADInstaller : MonoInstaller
    {
        [ExpandableAttribute] public Talneto.LanraTix.Platform.Unity.Settings.ApplicationScriptables Scriptables;

        public override void InstallBindings()
        {
            // Null entries in the inspector list are filtered out before binding.
            foreach (var item in Scriptables.scriptableObjects.ToList().Where(s => s != null))
            {
                // The runtime type is used rather than the list's element type, so each asset can
                // be injected as its concrete class and as every interface it implements.
                var type = item.GetType();
                Container.BindInterfacesAndSelfTo(type).FromInstance(item).AsSingle().NonLazy();
            }

            InitSettingsService();
            Container.BindInterfacesAndSelfTo<UIAuraService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<ControllerService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<ProjectListService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<MenuPanelsService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BlackFadeService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<PCXRService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<ControllerInputService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<MenusActiveOnHEADService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<XRManipulationService>().AsSingle().NonLazy();

            RegisterWorldTransitionServices();
            RegisterMicrophoneServices();
        }

        private void RegisterWorldTransitionServices()
        {
            Container.BindInterfacesAndSelfTo<WorldTransitionService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<WorldTransitionResetGeoModelService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<SpectatorModeService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<ProjectLoadSpaceTransitionService>().AsSingle().NonLazy();

        }
        
        private void RegisterMicrophoneServices()
        {
            Container.BindInterfacesAndSelfTo<MicrophoneServiceOculus>().AsSingle().NonLazy();
        }
        
        /// <summary>
        /// The service is built by hand so that the application type is fixed to PCVR before
        /// anything can resolve it.
        /// </summary>
        private void InitSettingsService()
        {
            SettingsService settingsService = new SettingsService();
            settingsService.SetApplicationType(ApplicationType.PCVR);

            // Binding from an instance means every ISettingsService consumer shares this object,
            // which the installer has already configured.
            Container.Bind<ISettingsService>().FromInstance(settingsService).AsSingle().NonLazy();
            // Consumers of ApplicationType get the value read back from the service at install
            // time, not a lookup made later.
            Container.Bind<ApplicationType>().FromInstance(settingsService.GetApplicationType()).AsSingle().NonLazy();
        }
    }
}
