using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.HEAD.Services;
using Zenject;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.Scripts
{
    /// <summary>
    /// The AR front end's own bindings in ARGeology-1-Base, beside BaseInstaller and GeologyInstaller: the settings
    /// service keeps its ARFOUNDATION default; the menus follow the room's placement; the manipulation service, as the
    /// headset's installer binds it, prepares the scene's manipulation mediators; the controller input service, as the
    /// headset's installer binds it, is the click-and-hold the viewer's probe asks for; the inspector's rows are made by
    /// the AR row factories.
    /// </summary>
    public class ARInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            var settingsService = new SettingsService();
            Container.Bind<ISettingsService>().FromInstance(settingsService).AsSingle().NonLazy();
            Container.Bind<ApplicationType>().FromInstance(settingsService.GetApplicationType()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<MenusActiveOnHEADService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<XRManipulationService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<Talneto.LanraTix.HEAD.Systems.ControllerInput.ControllerInputService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<Talneto.LanraTix.Platform.AR.UIControl.Properties.ARInspectorAssetFactoryService>().AsSingle().NonLazy();
        }
    }
}
