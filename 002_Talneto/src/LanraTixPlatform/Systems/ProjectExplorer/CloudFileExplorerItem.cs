/*
 * A scroll-list cell for one cloud attachment with two toggle states. m_itemToggle follows whether
 * the window whose Id matches the attachment is visible. The inherited m_toggleButtonHelper shows
 * whether the current inspector selection refers to the same file path. SetModel must be called
 * before anything else: it stores the model, picks up a window that is already open, subscribes to
 * the service events and applies the current selection, and OnDestroy removes those subscriptions.
 * Clicking m_itemToggle asks the item service for the attachment, while the button click selects
 * either the visible window or the attachment model in the inspector.
 */
using System.Linq;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTix.Platform.Unity.Windows;
using Talneto.LanraTixPlatform.UIAssets.Scripts;
using TMPro;
using UnityEngine;
using UnlimitedScrollUI;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer
{
    public class CloudFileExplorerItem : ToggleButtonBase, ICell
    {
        [SerializeField] ToggleButtonHelper m_itemToggle;
        [SerializeField] TMP_Text m_titleText;

        IHoloWindowService m_holoWindowService;
        IHoloWindowItemService m_holoWindowItemService;
        IExplorerService m_explorerService;
        IProjectContentService m_projectContentService;

        /// <summary>
        /// Null until SetModel runs, and every handler reads its Id or FilePath, so no event may
        /// reach this cell before SetModel.
        /// </summary>
        AttachmentModel m_attachementModel;
        /// <summary>
        /// The window tracked for this attachment, or null. It is kept so that its visibility
        /// subscription can be removed when the window is replaced or removed, or when this cell is
        /// destroyed.
        /// </summary>
        IHoloWindow m_activeHolowindow;

        [Inject]
        private void Construct(IHoloWindowService holoWindowService,
                               IHoloWindowItemService holoWindowItemService,
                               IExplorerService explorerService,
                               IProjectContentService projectContentService
        )
        {
            m_holoWindowService = holoWindowService;
            m_holoWindowItemService = holoWindowItemService;
            m_explorerService = explorerService;
            m_projectContentService = projectContentService;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_holoWindowService.HoloWindowAdded -= OnHolowindowAdded;
            m_holoWindowService.HoloWindowRemoved -= OnHoloWindowRemoved;
            m_holoWindowItemService.SerializedCloudItemsSpawned -= OnFinishedSpawn;
            m_explorerService.InspectorItemSelected -= OnInspectorItemSelected;

            m_itemToggle.OnClick -= OnItemToggled;

            // Without this, a window that outlives the cell would keep calling OnVisibilityChanged
            // on a destroyed cell.
            if (m_activeHolowindow != null)
            {
                m_activeHolowindow.VisibilityHandler.OnVisibilityChanged -= OnVisibilityChanged;
            }
        }

        public void SetModel(AttachmentModel attachmentModel)
        {
            m_attachementModel = attachmentModel;
            m_titleText.text = m_attachementModel.FileName;

            // Checks for a window that already exists, because HoloWindowAdded only reports
            // windows added after the subscription below. The call passes a null sender and an
            // empty string, since the handler reads only the window.
            var windowCandidate = m_holoWindowService.Windows.FirstOrDefault(x => x.Id == m_attachementModel.Id);
            if (windowCandidate != null)
            {
                OnHolowindowAdded(null, new HolowWindowServiceEventArgs(windowCandidate, string.Empty));
            }

            // Subscribing here rather than in Awake means a cell only gets events once it has a
            // model whose Id and FilePath the handlers can compare.
            m_holoWindowService.HoloWindowAdded += OnHolowindowAdded;
            m_holoWindowService.HoloWindowRemoved += OnHoloWindowRemoved;
            m_holoWindowItemService.SerializedCloudItemsSpawned += OnFinishedSpawn;
            m_explorerService.InspectorItemSelected += OnInspectorItemSelected;

            m_itemToggle.OnClick += OnItemToggled;

            // Applies the selection that already exists, so the highlight is correct before the
            // next InspectorItemSelected event.
            OnInspectorItemSelected(m_explorerService.SelectedInspectorItem);
        }

        private async void OnItemToggled()
        {
            // The awaited result is discarded. This cell's m_itemToggle changes only through the
            // window and visibility handlers.
            await m_holoWindowItemService.GetAttachment(m_attachementModel.Id);
        }

        private void OnHolowindowAdded(object sender, HolowWindowServiceEventArgs e)
        {
            // Only the window whose Id matches this attachment is tracked; a second match replaces
            // the tracked window after unsubscribing from the first.
            if (e.HoloWindow.Id == m_attachementModel.Id)
            {
                if (m_activeHolowindow != null)
                {
                    m_activeHolowindow.VisibilityHandler.OnVisibilityChanged -= OnVisibilityChanged;
                }
                m_activeHolowindow = e.HoloWindow;
                m_activeHolowindow.VisibilityHandler.OnVisibilityChanged += OnVisibilityChanged;
                // The visibility subscription only reports later changes, so the toggle takes the
                // window's current state at once.
                m_itemToggle.SetToggle(m_activeHolowindow.VisibilityHandler.IsVisible);
            }
        }

        private void OnHoloWindowRemoved(object sender, HolowWindowServiceEventArgs e)
        {
            // The toggle keeps its last state; only the tracking and the visibility subscription
            // are dropped.
            if (e.HoloWindow.Id == m_attachementModel.Id)
            {
                m_activeHolowindow.VisibilityHandler.OnVisibilityChanged -= OnVisibilityChanged;
                m_activeHolowindow = null;
            }
        }

        private void OnVisibilityChanged(bool visible)
        {
            m_itemToggle.SetToggle(visible);
        }

        //Sometimes the item service creates items after the initialization of this item
        //so we check again if an item is present.
        private void OnFinishedSpawn()
        {
            // Going through OnHolowindowAdded unsubscribes from the same window before subscribing
            // again, so repeated spawns do not stack visibility handlers.
            var windowCandidate = m_holoWindowService.Windows.FirstOrDefault(x => x.Id == m_attachementModel.Id);
            if (windowCandidate != null)
            {
                OnHolowindowAdded(null, new HolowWindowServiceEventArgs(windowCandidate, string.Empty));
            }
        }

        protected override void OnButtonClick()
        {
            var windowCandidate = m_holoWindowService.Windows.FirstOrDefault(x => x.Id == m_attachementModel.Id);
            // An open but hidden window counts the same as no window. For example, a window with
            // IsVisible false leads to the else branch and selects the attachment model.
            if (windowCandidate != null && windowCandidate.VisibilityHandler.IsVisible)
            {
                m_explorerService.SelectInInspector(new InspectorSelectable()
                {
                    Selectable = windowCandidate.Selectable
                });
            }
            else
            {
                m_explorerService.SelectInInspector(new InspectorAttachmentModel()
                {
                    AttachmentModel = m_attachementModel
                });
            }
        }

        private void OnInspectorItemSelected(InspectorSelection inspectorSelection)
        {
            // Matching is by FilePath, not Id, so any selected attachment model with the same path
            // lights this cell.
            var selectionEquivalentAttachment = (inspectorSelection is InspectorAttachmentModel attach) && (attach.AttachmentModel.FilePath == m_attachementModel.FilePath);
            // For a window selection, the window's Id is looked up in the project's cloud item
            // list to find its model and path. A null Selectable, a missing HoloWindow component
            // or an unknown Id all give false.
            var selectionEquivalentSelectable = (inspectorSelection is InspectorSelectable select)
                                              && (select.Selectable != null)
                                              && select.Selectable.TryGetComponent<HoloWindow>(out var window)
                                              && m_projectContentService.GetCloudItemList().TryGetValue(window.Id, out var model)
                                              && model.FilePath == m_attachementModel.FilePath;

            // This is the inherited button helper for selection, separate from m_itemToggle, which
            // reflects window visibility.
            m_toggleButtonHelper.SetToggle(selectionEquivalentAttachment || selectionEquivalentSelectable);
        }

        /// <summary>
        /// The scroller's visibility callbacks need no work here.
        /// </summary>
        public void OnBecomeInvisible(ScrollerPanelSide side)
        { }

        public void OnBecomeVisible(ScrollerPanelSide side)
        { }
    }
}
