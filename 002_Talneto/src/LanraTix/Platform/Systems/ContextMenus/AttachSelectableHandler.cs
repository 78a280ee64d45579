/*
 * Parents this object under another Selectable's attached-objects container, with the attach
 * target shared over the network as an ID. RequestAttachSelectable and RequestAttachID pass the ID
 * to SendValue together with SetAttachParentID. The AttachParentID setter then finds a Selectable
 * with that ID in the scene, redirects grid view models to their owning grid component, and
 * assigns AttachParent. If no Selectable with the ID exists yet, it waits on
 * OnSelectableInitialized and finishes the attach when a matching one appears. The AttachParent
 * setter detaches from the old parent, updates the links on both sides and raises the change
 * events.
 */
using System;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity;
using Talneto.LanraTix.Platform.Unity.ARRooms.Room;
using Talneto.LanraTix.Platform.Unity.ARRooms.UIControls.HolowindowControls;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;
using NaughtyAttributes;
using Photon.Pun;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Systems.ContextMenus
{
    public class AttachSelectableHandler : PhotonViewControlsManager
    {
        /// <summary>
        /// Shown read-only in the inspector and written only through the AttachParent setter.
        /// </summary>
        [SerializeField, ReadOnly] private Selectable m_attachParent;
        /// <summary>
        /// An empty string means not attached, and the setter turns null into empty.
        /// </summary>
        [SerializeField, ReadOnly] private string m_attachParentID = string.Empty;

        private IProjectService m_projectService;
        /// <summary>
        /// Tracks the spawn subscription so it is never added twice, and so OnDestroy only removes
        /// a handler that was added.
        /// </summary>
        private bool m_isListeningTo_OnSelectableInitialized;

        public event Action<Selectable> OnAttachInitialized;
        public event Action<Selectable> OnAttachedChanged;
        
        public Selectable AttachParent
        {
            get => m_attachParent;
            private set
            {
                // We need to create an exception if we are initializing the attach node.
                if (!IsBusyInitializingAttach && m_attachParent == value)
                    return;

                // The object is detached to the room content root and the old parent drops this
                // child before a new parent, if any, takes it.
                if (m_attachParent != null)
                {
                    Detach();
                    Selectable.AttachParent = null;
                    m_attachParent.RemoveAttachChild(Selectable);
                }

                m_attachParent = value;

                if (value != null)
                {
                    Attach(value);
                    Selectable.AttachParent = m_attachParent;
                    m_attachParent.AddAttachChild(Selectable);
                }

                // Raised on every assignment that gets past the guard, including a change to null.
                OnAttachedChanged?.Invoke(value);

                // Cleared after the first assignment, so later assignments of the same parent
                // return early at the guard.
                if (IsBusyInitializingAttach)
                {
                    IsBusyInitializingAttach = false;
                    OnAttachInitialized?.Invoke(value);
                }
            }
        }

        public string AttachParentID
        {
            get => m_attachParentID;
            private set
            {
                // The comparison runs before null is turned into empty. For example, with the ID
                // already empty, setting null still passes the check, stores empty and assigns
                // AttachParent = null.
                if (m_attachParentID == value)
                    return;
                m_attachParentID = value ?? string.Empty;

                if (string.IsNullOrEmpty(m_attachParentID))
                    AttachParent = null;
                else
                {
                    // If no Selectable matches, the current AttachParent stays as it is until a
                    // Selectable with this ID initializes.
                    var selectable = GetSelectableWithID(m_attachParentID);
                    if (selectable != null)
                    {
                        selectable = RedirectSelectable(selectable);
                        AttachParent = selectable;
                    }
                    else
                        SetSelectableWhenItSpawns();
                }
            }
        }

        public bool IsAttached => AttachParent != null;

        public Selectable Selectable { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            m_projectService = ServiceContainer.Instance.GetService<IProjectService>();
            // A Selectable is expected on the same GameObject, because the setters and the spawn
            // subscription dereference it.
            Selectable = GetComponent<Selectable>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if(m_isListeningTo_OnSelectableInitialized)
                Selectable.OnSelectableInitialized -= OnSelectableSpawned;
        }

        public override void ManagerInitialized()
        {
        }

        #region Request Attach

        /// <summary>
        /// Starts true so that the first AttachParent assignment runs even when it equals the
        /// current value, and so that OnAttachInitialized fires once, even for an unattached
        /// object.
        /// </summary>
        public bool IsBusyInitializingAttach { get; set; } = true;

        /// <summary>
        /// A null parent sends an empty ID, which leads to AttachParent being set to null when
        /// SetAttachParentID applies it.
        /// </summary>
        public void RequestAttachSelectable(Selectable attachParent)
            => SendValue(SetAttachParentID, attachParent != null ? attachParent.TargetID : string.Empty, true);

        public void RequestAttachID(string attachParentID)
            => SendValue(SetAttachParentID, attachParentID, true);

        /// <summary>
        /// This is the handler given to SendValue, and it applies the ID locally through the
        /// AttachParentID setter.
        /// </summary>
        public void SetAttachParentID(string attachParentID)
            => AttachParentID = attachParentID;

        #endregion
        
        private void Attach(Selectable attachParent)
        {
            if (attachParent == null)
                return;

            // The transform goes under the parent's attached-objects container, which is created
            // on demand, rather than directly under the parent.
            var attachedObjectsParent = attachParent.GetOrAddAttachedObjectsParent();
            transform.parent = attachedObjectsParent.transform;
        }
        
        private void Detach()
        {
            // Returns the transform to Content3DParent of the RoomFiller on the project's 3D
            // space, not to the scene root.
            var root = m_projectService.Space3D.GetComponent<RoomFiller>().Content3DParent.transform;
            transform.parent = root;
        }

        private Selectable RedirectSelectable(Selectable selectable)
        {
            // A Grid3DViewModel selectable is swapped for the Selectable on the nearest
            // Grid3DGameComponent at or above it, including inactive ones, so the attach targets
            // that component's object.
            if (selectable.TryGetViewModel(out var viewModel) && viewModel is Grid3DViewModel)
            {
                var transformObject = selectable.GetComponentInParent<Grid3DGameComponent>(true);
                return transformObject.GetComponent<Selectable>();
            }

            return selectable;
        }

        #region Couldn't find Selectable

        private Selectable GetSelectableWithID(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            // Inactive objects are searched too. If several Selectables share a TargetID, the
            // first one in instance-ID order wins.
            var selectables = FindObjectsByType<Selectable>(FindObjectsInactive.Include, FindObjectsSortMode.InstanceID);
            return selectables.FirstOrDefault(x => x.TargetID == id);
        }

        /// <summary>
        /// This method checks when selectables are spawned and check if one has the ID we want to attach to
        /// </summary>
        private void SetSelectableWhenItSpawns()
        {
            if(!m_isListeningTo_OnSelectableInitialized)
                Selectable.OnSelectableInitialized += OnSelectableSpawned;
            m_isListeningTo_OnSelectableInitialized = true;
        }

        private void OnSelectableSpawned(Selectable selectable)
        {
            // Compares against the current AttachParentID, so changing the ID while waiting
            // retargets the wait without subscribing again.
            if (selectable.TargetID != AttachParentID)
                return;
            
            Selectable.OnSelectableInitialized -= OnSelectableSpawned;
            m_isListeningTo_OnSelectableInitialized = false;
            AttachParent = RedirectSelectable(selectable);
        }
        #endregion
    }
}
