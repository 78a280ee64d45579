using System;
using System.Linq;
using Tests.Shared;
using Player;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.Project;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTixPlatform.Geology.MRTK.Toolbox.Tools.WellCoreTable;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using Talneto.LanraTixPlatform.Systems.Utilities.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Zenject;
using static global::Player.Scenes;

namespace Tests.Tools
{
    static class ToolExtensions
    {
        public static T Also<T>(this T value, Action<T> action) { action(value); return value; }
    }

    // The app started to its sign-in scene against the cloud stand-in, then the room scene loaded on top, as the app
    // loads it when a project opens; the tools are resolved from the room's container.
    public sealed class ToolScene : AppHarness
    {
        public ToolScene() : base("demo@example.com")
        {
            Photon.Pun.PhotonNetwork.Disconnect();
            StartApp(Url, DataFolder("tools"));
            EngineLoop.RunFrame();
            SceneManager.LoadScene(Startup.RoomScene, LoadSceneMode.Additive);
            // A few frames, so work a previous scene left queued lands before the test acts.
            for (var i = 0; i < 10; i++) { EngineLoop.RunFrame(); System.Threading.Thread.Sleep(2); }
            Container = UnityEngine.Object.FindObjectsOfType<SceneContext>().First(c => c.ParentContractNames != null && c.ParentContractNames.Any()).Container;
        }

        // A scene object as the scene holds it: its components added and wired by `build`, then injected and woken.
        public GameObject Make(string name, Action<GameObject> build)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            build(go);
            Container.InjectGameObject(go);
            go.SetActive(true);
            return go;
        }

        // The room's time-step animation tool and core table, as the room scene holds them.
        public TimeStepAnimationTool TimeStepTool() => Resolve<TimeStepAnimationTool>();

        public WellCoreTableTool CoreTable() => Resolve<WellCoreTableTool>();

        // The player's object carrying T, in either scene, shown or hidden.
        public static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>(true);

        // The player's button on (or under) the object carrying T, clicked as the user clicks it.
        public static void Click<T>() where T : Component => Find<T>().GetComponentInChildren<Button>(true).onClick.Invoke();

        // A hand-menu toggle button of type T, with its button helper and hand-menu button as the menu's prefab holds them.
        public Button HandMenuToggle<T>() where T : ShowOnProjectModelButton => Make(typeof(T).Name, go =>
        {
            go.AddComponent<Button>();
            var button = go.AddComponent<T>();
            Set(button, "m_toggleButtonHelper", go.AddComponent<ToggleButtonHelper>());
            Set(button, "m_mainMenuButton", go.AddComponent<HandMenuButton>());
        }).GetComponent<Button>();

        // The project's collection of items in an offline room, placed under the project service as a loaded project has it.
        public ProjectCollection Collection(Vector3 scale)
        {
            var projects = Resolve<IProjectService>();
            var joined = projects.JoinOrCreateRoomAsync(false, "");
            Until(() => joined.IsCompleted);
            var collection = Container.InstantiateComponent<ProjectCollection>(new GameObject("ProjectCollection"));
            collection.transform.localScale = scale;
            projects.ProjectCollection = collection;
            return collection;
        }

        // A geo-target item with its view model and GameObject, made as the project's factories make them.
        public GameObject Target(string id, Transform parent) => Item<GeoTargetViewModelConnection>(new GeoTarget(new ItemId(id)) { Name = id, Shape = new GeoTargetPoint() }, parent).gameObject;

        // An item's view model (from the view-model factory) on a new GameObject with its connection and selectable.
        public TConnection Item<TConnection>(IItem item, Transform parent) where TConnection : Component, IViewModelConnection
        {
            var viewModel = Resolve<IItemViewModelFactoryService>().Create(item);
            var go = new GameObject(item.Name);
            go.transform.SetParent(parent, false);
            var connection = Container.InstantiateComponent<TConnection>(go);
            connection.GetType().GetProperty("ViewModel").SetValue(connection, viewModel);
            Resolve<IGameObjectFactoryService>().AddSelectable(go, viewModel);
            return connection;
        }
    }
}
