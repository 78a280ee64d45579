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

        // The room's time-step animation tool and core table, as the room scene holds them.
        public TimeStepAnimationTool TimeStepTool() => Resolve<TimeStepAnimationTool>();

        public WellCoreTableTool CoreTable() => Resolve<WellCoreTableTool>();

        // The player's object carrying T, in either scene, shown or hidden.
        public static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>(true);

        // The player's button on (or under) the object carrying T, clicked as the user clicks it.
        public static void Click<T>() where T : Component => Find<T>().GetComponentInChildren<Button>(true).onClick.Invoke();

        // The project's collection of items in an offline room, the player's prefab instantiated as the room instantiates it,
        // placed under the project service as a loaded project has it.
        public ProjectCollection Collection(Vector3 scale)
        {
            var projects = Resolve<IProjectService>();
            var joined = projects.JoinOrCreateRoomAsync(false, "");
            Until(() => joined.IsCompleted);
            var collection = Resolve<BZProjectFactory>().Create(Resources.Load("Photon/Prefabs/ProjectCollection")).GetComponent<ProjectCollection>();
            collection.transform.localScale = scale;
            projects.ProjectCollection = collection;
            return collection;
        }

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
