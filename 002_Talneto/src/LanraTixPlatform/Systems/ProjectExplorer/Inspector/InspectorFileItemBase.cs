/*
 * Shows details for a file attachment in an inspector panel and keeps track of the hologram window
 * that belongs to it. On each explorer selection it finds an attachment model in one of two ways:
 * directly from an attachment selection, or through the selected scene object's IHoloWindow
 * component and the project content service. It then lets the subclass fill in the info, and keeps
 * the GameObject active only when a model exists and the subclass accepts it. While that
 * attachment is current, window add and remove events whose window Id equals the attachment Id
 * drive the connect and disconnect hooks. Awake uses the services, so Construct must have run
 * first.
 */
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Cloud.Projects;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.Windows;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector
{
    public abstract class InspectorFileItemBase : MonoBehaviour
    {
        [SerializeField] private TMP_Text m_settingText;
        /// <summary>
        /// NaughtyAttributes calls OnSettingNameChanged when this field is edited in the Unity
        /// Inspector.
        /// </summary>
        [SerializeField, OnValueChanged(nameof(OnSettingNameChanged))] private string m_settingName;

        protected IExplorerService m_explorerService;
        protected IProjectContentService m_projectContentService;
        protected IHoloWindowService m_holoWindowService;
        protected IHoloWindowItemService m_holoWindowItemService;

        /// <summary>
        /// Set on every selection and null when the selection carries no attachment; window events
        /// are matched against its Id.
        /// </summary>
        protected AttachmentModel m_currentAttachmentModel;
        /// <summary>
        /// Window whose Id equals the current attachment's Id, or null while no such window is
        /// known.
        /// </summary>
        protected IHoloWindow      m_connectedHoloWindow;

        [Inject]
        private void Construct(IExplorerService explorerService, IProjectContentService projectContentService, IHoloWindowService holoWindowService, IHoloWindowItemService holoWindowItemService)
        {
            m_explorerService        = explorerService;
            m_projectContentService  = projectContentService;
            m_holoWindowService      = holoWindowService;
            m_holoWindowItemService  = holoWindowItemService;
        }

        protected virtual void Awake()
        {
            m_explorerService.InspectorItemSelected += OnInspectorItemSelected;
            m_holoWindowService.HoloWindowAdded += OnHoloWindowAdded;
            m_holoWindowService.HoloWindowRemoved += OnHoloWindowRemoved;
            // Applies the selection that already existed before this component woke up, so the
            // panel starts in the right state.
            OnInspectorItemSelected(m_explorerService.SelectedInspectorItem);
        }

        protected virtual void OnDestroy()
        {
            m_explorerService.InspectorItemSelected -= OnInspectorItemSelected;
            m_holoWindowService.HoloWindowAdded -= OnHoloWindowAdded;
            m_holoWindowService.HoloWindowRemoved -= OnHoloWindowRemoved;
        }

        /// <summary>
        /// Called only with a non-null model, and always before visibility is decided.
        /// </summary>
        protected abstract void SetInfo(AttachmentModel attachmentModel, FileType fileType);

        /// <summary>
        /// Returning false hides the panel even though a model was found; the default accepts every
        /// model.
        /// </summary>
        protected virtual bool IsAttachmentModelValid(AttachmentModel attachmentModel, FileType fileType)
        {
            return true;
        }

        protected virtual void OnHolowindowConnected(IHoloWindow holoWindow)
        {
        }

        protected virtual void OnHolowindowDisconnected(IHoloWindow holoWindow)
        {
        }

        private void OnHoloWindowAdded(object sender, HolowWindowServiceEventArgs e)
        {
            // Only windows for the attachment currently shown count, so events for other windows
            // are ignored.
            if (e.HoloWindow.Id == m_currentAttachmentModel?.Id)
            {
                m_connectedHoloWindow = e.HoloWindow;
                OnHolowindowConnected(m_connectedHoloWindow);
            }
        }

        private void OnHoloWindowRemoved(object sender, HolowWindowServiceEventArgs e)
        {
            if (e.HoloWindow.Id == m_currentAttachmentModel?.Id)
            {
                // The hook gets the outgoing window before the field is cleared.
                OnHolowindowDisconnected(m_connectedHoloWindow);
                m_connectedHoloWindow = null;
            }
        }

        private void OnInspectorItemSelected(InspectorSelection explorerSelection)
        {
            // Replays a removal for the old window first; at this point m_currentAttachmentModel
            // is still the previous model, so the Id check in OnHoloWindowRemoved matches and the
            // disconnect hook fires.
            if (m_connectedHoloWindow != null)
            {
                OnHoloWindowRemoved(this, new HolowWindowServiceEventArgs(m_connectedHoloWindow, string.Empty));
            }
            if (explorerSelection is InspectorAttachmentModel attachmentModelSelection && attachmentModelSelection.AttachmentModel != null)
            {
                m_currentAttachmentModel = attachmentModelSelection.AttachmentModel;
                // Open windows are keyed by attachment Id, so an already open window for this
                // attachment is connected straight away.
                if (m_holoWindowService.AllWindows().TryGetValue(m_currentAttachmentModel.Id, out var holoWindow))
                {
                    OnHoloWindowAdded(this, new HolowWindowServiceEventArgs(holoWindow, string.Empty));
                }
            }
            else if (explorerSelection is InspectorSelectable inspectorSelectable && inspectorSelectable.Selectable != null &&
                     inspectorSelectable.Selectable.TryGetComponent(out m_connectedHoloWindow) &&
                     m_projectContentService.TryGetAttachmentModelFromCloudOrRepo(m_connectedHoloWindow.Id, out m_currentAttachmentModel) && m_connectedHoloWindow != null)
            {
                // Reached when the selected scene object has an IHoloWindow and the content
                // service resolves that window's Id to an attachment model; both out arguments
                // write straight into the fields, even when a later part of the condition fails.
                OnHoloWindowAdded(this, new HolowWindowServiceEventArgs(m_connectedHoloWindow, string.Empty));
            }
            else
            {
                // Covers every other selection type, including a null selection.
                m_currentAttachmentModel = null;
            }

            // If the selection matches neither branch, there is no attachment model and the panel
            // is hidden below.
            if (m_currentAttachmentModel != null)
            {
                SetInfo(m_currentAttachmentModel, GetFileType(m_currentAttachmentModel));
            }

            // Visibility is set after SetInfo, so the subclass's validity check decides the final
            // state.
            gameObject.SetActive(m_currentAttachmentModel != null && IsAttachmentModelValid(m_currentAttachmentModel, GetFileType(m_currentAttachmentModel)));
        }

        private FileType GetFileType(AttachmentModel attachmentModel)
        {
            // Maps the group name to a file type, for example "Videos" gives FileType.Video; any
            // other name gives FileType.Undefined.
            return CloudPostItem.GetGroupName(attachmentModel) switch
            {
                "Images" => FileType.Image,
                "Videos" => FileType.Video,
                "PDFs" => FileType.PDF,
                "3D Objects" => FileType.Object3D,
                _ => FileType.Undefined
            };
        }

        /// <summary>
        /// Keeps the GameObject name and the optional label in step with the serialized setting
        /// name.
        /// </summary>
        private void OnSettingNameChanged()
        {
            name = m_settingName;
            if (m_settingText != null)
            {
                m_settingText.text = m_settingName;
            }
        }
    }
}
