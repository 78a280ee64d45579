using System;
using Talneto.LanraTix.Platform.Systems.ContextMenus;
using Talneto.LanraTix.Platform.Unity.ARRooms.Enums;
using Talneto.LanraTix.Platform.Unity.Selection;
using TMPro;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem
{
    /// <summary>
    /// A floating window in the room holding one content container (image, PDF, video or 3D model).
    /// Visibility, locking and attaching go through its synced handlers; Destroyed is raised when
    /// the window is torn down.
    /// </summary>
    public class HoloWindow : MonoBehaviour, IHoloWindow
    {
        [SerializeField] private GameObject m_contentParent;
        [SerializeField] private GameObject m_loadingIndicator;
        [SerializeField] private TMP_Text m_loadingProgressText;

        public TMP_Text Title;

        private Selectable m_selectable;
        private LockSelectableHandler m_lockHandler;
        private WindowVisibilityHandler m_visibilityHandler;
        private AttachSelectableHandler m_attachHandler;
        private bool m_isLoading;

        public event EventHandler<HoloWindowEvent> Destroyed;

        public string Id { get; set; }
        public string ContentGuid { get; set; }
        public bool Is3D { get; set; }
        public ROOM_AREA RoomArea { get; set; }

        public GameObject ContentParent => m_contentParent;
        public ContentContainer ContentContainer { get; set; }

        /// <summary>Set once the content has been created in the window.</summary>
        public bool IsLoadingContentFinished { get; set; }

        public bool IsLoading
        {
            get => m_isLoading;
            set
            {
                m_isLoading = value;
                if (m_loadingIndicator != null) m_loadingIndicator.SetActive(value);
                if (value) SetLoadingProgress(0f);
            }
        }

        public Selectable Selectable => m_selectable != null ? m_selectable : m_selectable = GetComponentInChildren<Selectable>(true);
        public LockSelectableHandler LockHandler => m_lockHandler != null ? m_lockHandler : m_lockHandler = GetComponentInChildren<LockSelectableHandler>(true);
        public WindowVisibilityHandler VisibilityHandler => m_visibilityHandler != null ? m_visibilityHandler : m_visibilityHandler = GetComponentInChildren<WindowVisibilityHandler>(true);
        public AttachSelectableHandler AttachHandler => m_attachHandler != null ? m_attachHandler : m_attachHandler = GetComponentInChildren<AttachSelectableHandler>(true);

        public bool IsVisible
        {
            get => VisibilityHandler.IsVisible;
            set => VisibilityHandler.RequestVisibility(value);
        }

        public bool IsLocked
        {
            get => LockHandler.IsLocked;
            set => LockHandler.RequestLock(value);
        }

        public string AttachParentID
        {
            get => AttachHandler.AttachParentID;
            set => AttachHandler.RequestAttachID(value);
        }

        public void SetTitle(string title)
        {
            if (Title != null) Title.text = title;
        }

        /// <summary>Progress of the content's download, from 0 to 1.</summary>
        public void SetLoadingProgress(float progress)
        {
            if (m_loadingProgressText != null) m_loadingProgressText.text = $"{Mathf.RoundToInt(Mathf.Clamp01(progress) * 100)}%";
        }

        public void SetupHoloWindow(string id, bool is3D, ROOM_AREA roomArea)
        {
            Id = id;
            Is3D = is3D;
            RoomArea = roomArea;
        }

        /// <summary>
        /// Restores a saved window: its pose and visibility, then calls onInitialized. Files of an
        /// older version kept an attached window's pose in room space, so with legacyAttach that
        /// pose is put back once the attach parent has been set.
        /// </summary>
        public void InitializeHoloWindow(bool isVisible, Vector3 localPosition, Quaternion localRotation, Vector3 localScale,
            Action onInitialized, bool legacyAttach)
        {
            transform.localPosition = localPosition;
            transform.localRotation = localRotation;
            transform.localScale = localScale;

            if (legacyAttach)
            {
                var position = transform.position;
                var rotation = transform.rotation;
                void Restore(Selectable _)
                {
                    AttachHandler.OnAttachInitialized -= Restore;
                    transform.SetPositionAndRotation(position, rotation);
                }
                AttachHandler.OnAttachInitialized += Restore;
            }

            VisibilityHandler.TransitionToVisibility_Instant(isVisible);
            VisibilityHandler.SetIsVisible(isVisible);
            onInitialized?.Invoke();
        }

        public void Toggle() => Toggle(!IsVisible);

        public void Toggle(bool state) => VisibilityHandler.RequestVisibility(state);

        public void Close() => Destroy(gameObject);

        private void OnDestroy() => Destroyed?.Invoke(this, new HoloWindowEvent(Id));
    }
}
