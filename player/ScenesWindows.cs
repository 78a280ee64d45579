// The window parts of the scenes: the room's content filler on Space3D, the window and content container prefabs the
// asset references name, and the networked window Photon instantiates (Resources "Photon/Prefabs/RemoteWindow").
using System.Linq;
using Paroxe.PdfRenderer;
using Photon.Pun;
using Talneto.LanraTix.Platform.Systems.ContextMenus;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.ARRooms.Domain;
using Talneto.LanraTix.Platform.Unity.ARRooms.Room;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.PDFReader.Scripts;
using Talneto.LanraTix.Platform.Unity.Settings;
using Assets.Talneto.LanraTix.Platform.Unity.Layouts;
using Talneto.LanraTix.Platform.Unity.Configurations;
using Talneto.LanraTix.Platform.Unity.Layouts;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using TMPro;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        private static void BuildWindows(BaseInstaller baseInstaller)
        {
            var holder = new GameObject("WindowPrefabs");
            holder.SetActive(false);
            var assets = baseInstaller.Scriptables.scriptableObjects.OfType<AssetReferencesScriptable>().Single();
            var windowGo = Child(holder, "HoloWindow");
            windowGo.AddComponent<ZenAutoInjecter>();
            var window = windowGo.AddComponent<HoloWindow>();
            var mediator = windowGo.AddComponent<ManipulationMediator>();
            window.gameObject.AddComponent<PhotonLocalTransform>();
            window.gameObject.AddComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>();
            var locking = window.gameObject.AddComponent<LockSelectableHandler>();
            Set(locking, "m_manipulationMediator", mediator);
            locking.ToggleButton = Child(window.gameObject, "Lock").AddComponent<Button>();
            window.gameObject.AddComponent<AttachSelectableHandler>();
            window.gameObject.AddComponent<WindowReconnectHandler>();
            Set(window.gameObject.AddComponent<WindowVisibilityHandler>(), "m_window", window);
            Set(window, "m_contentParent", Child(window.gameObject, "Content"));
            window.Title = Child(window.gameObject, "Title").AddComponent<TextMeshProUGUI>();
            var connection = Child(window.gameObject, "LayoutConnection").AddComponent<LayoutConnection>();
            connection.Parent = window.transform;
            Set(connection, "m_manipulationMediator", mediator);
            assets.HoloWindowPrefab = window;
            var image = Child(holder, "Image2D").AddComponent<Image2DContainer>();
            image.MainImage = Child(image.gameObject, "MainImage").AddComponent<Image>();
            Set(image, "m_background", Child(image.gameObject, "Background").GetComponent<RectTransform>());
            assets.Image2DContainerPrefab = image;
            var pdf = Child(holder, "PDF").AddComponent<PDFContainer>();
            pdf.PDFViewer = pdf.gameObject.AddComponent<PDFViewer>();
            var pdfControls = pdf.gameObject.AddComponent<PDFControlHandler>();
            pdfControls.PDFViewer = pdf.PDFViewer;
            pdfControls.PageContainer = Child(pdf.gameObject, "Pages").GetComponent<RectTransform>();
            assets.PDFContainerPrefab = pdf;
            assets.Model3DContainerPrefab = Child(holder, "Model3D").AddComponent<Model3DContainer>();
            var remote = Child(holder, "RemoteWindow");
            remote.AddComponent<PhotonView>();
            remote.AddComponent<HoloWindowInitializer>();
            remote.AddComponent<PhotonIdMapper>();
            Resources.Register("Photon/Prefabs/RemoteWindow", remote);
            // A layout of two slots side by side, the room's layout configuration as shipped.
            var layout = Child(holder, "TwoSideBySide").AddComponent<LayoutHelper>();
            layout.Name = "Two side by side";
            foreach (var x in new[] { -0.6f, 0.6f })
            {
                var slot = Child(layout.gameObject, "Slot").AddComponent<LayoutSlot>();
                slot.transform.localPosition = new Vector3(x, 1.5f, 2f);
                layout.Outlines.Add(slot);
            }
            Resources.Load<GameObject>("Prefabs/Config/LanraTixLayoutConfiguration").GetComponent<LanraTixLayoutConfiguration>().ConfigurationOptions.Add(layout.gameObject);
        }

        private static void BuildWindowsRoom()
        {
            var space = GameObject.Find(ProjectSettings.Space3DName) ?? new GameObject(ProjectSettings.Space3DName);
            space.AddComponent<RoomFiller>().Content3DParent = Child(space, ProjectSettings.Content3DName);
            new GameObject("PhotonObjectUpdater").AddComponent<PhotonObjectUpdater>();
            var fill = new GameObject("LayoutFillSlots");
            Set(fill.AddComponent<LayoutFillSlotsButton>(), "m_fillSlotsButton", fill.AddComponent<Button>());
        }
    }
}
