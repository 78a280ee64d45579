/*
 * Context-menu toggle that lets the user attach the menu's target selectable to another
 * selectable, or detach it from its parent. Clicking the toggle enters a picking mode that blocks
 * normal selection and shows a pointer tooltip. While picking, hovering over a selectable changes
 * the tooltip according to a validity check and a support check, and clicking a selectable sends
 * an attach request through the target's AttachSelectableHandler. The toggle's on state follows
 * the handler's attach parent through the OnAttachParentChanged event, not the click itself. The
 * hover, click and attach events are subscribed only when OnTargetSet finds a handler on the
 * target.
 */
using Talneto.LanraTix.Platform.Systems.ContextMenus;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using NaughtyAttributes;
using System.Threading.Tasks;
using Talneto.LanraTix.Systems.Tooltip;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    public class AttachToggle : ContextMenuToggleBase<ContextMenuHead>
    {
        /// <summary>
        /// Pointer tooltip texts shown while picking; OnHoverEnter chooses which one appears.
        /// </summary>
        [Header("Settings")]
        public string Tooltip_NoTarget;
        public string Tooltip_ValidTarget;
        public string Tooltip_UnsupportedTarget;
        public string Tooltip_InvalidTarget;

        [Header("Debug Info")]
        [ReadOnly] public Selectable m_attachParent;
        [ReadOnly] public AttachSelectableHandler m_attachHandler;

        private bool m_isSelectingAttach = false;

        public bool IsSelectingAttach
        {
            get
            {
                return m_isSelectingAttach;
            }
            // Setting this blocks or re-enables global selection and shows or hides the pointer
            // tooltip. Leaving picking mode through this property is therefore what restores
            // normal selection.
            set
            {
                m_isSelectingAttach = value;

                if(value)
                {
                    m_selectHoverService.BlockSelection(this);
                }
                else
                {
                    m_selectHoverService.EnableSelection(this);
                }

                if(m_isSelectingAttach)
                {
                    // Starts with the no-target text until a hover event picks a more specific
                    // one.
                    m_tooltipService.ShowTooltipOnPointer(Tooltip_NoTarget);
                }
                else
                {
                    m_tooltipService.HideTooltipOnPointer();
                }
            }
        }

        private ISelectHoverService m_selectHoverService;
        private ITooltipService m_tooltipService;

        [Inject]
        private void Construct(ISelectHoverService selectHoverService, ITooltipService tooltipService)
        {
            m_selectHoverService = selectHoverService;
            m_tooltipService = tooltipService;
        }

        /// <summary>
        /// Leaves picking mode on disable so that selection is not left blocked and the tooltip is
        /// not left showing.
        /// </summary>
        protected void OnDisable()
        {
            if(IsSelectingAttach)
            {
                IsSelectingAttach = false;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The subscriptions are made only when a handler was found, so the same check guards
            // their removal.
            if ( m_attachHandler != null)
            {
                m_selectHoverService.OnSelectableClicked -= OnSelectableClicked;
                m_selectHoverService.OnSelectableHoverEnter -= OnHoverEnter;

                m_contextMenu.TargetSelectable.OnAttachParentChanged -= AttachChanged;
            }
        }

        protected override void OnTargetSet(Selectable selectable)
        {
            m_attachHandler = selectable.GetComponent<AttachSelectableHandler>();

            if (m_attachHandler != null)
            {
                m_selectHoverService.OnSelectableClicked += OnSelectableClicked;
                m_selectHoverService.OnSelectableHoverEnter += OnHoverEnter;

                m_contextMenu.TargetSelectable.OnAttachParentChanged += AttachChanged;

                // Syncs the toggle with the current attach parent at once, because the event only
                // reports later changes.
                AttachChanged(m_attachHandler.AttachParent);
            }
            else
            {
                Debug.LogError("Did not find a AttachSelectableHandler", selectable);
            }
        }

        private void OnHoverEnter(HitEventData eventData)
        {
            if (!IsSelectingAttach)
                return;

            Selectable target = eventData.TargetSelectable;

            if (target == null)
            {
                m_tooltipService.ShowTooltipOnPointer(Tooltip_NoTarget);
                return;
            }

            // The validity check runs before the support check, so a target that fails both shows
            // the invalid text.
            if (!IsValidTarget(target))
            {
                m_tooltipService.ShowTooltipOnPointer(Tooltip_InvalidTarget);
                return;
            }

            if (!IsSupportedTarget(target))
            {
                m_tooltipService.ShowTooltipOnPointer(Tooltip_UnsupportedTarget);
                return;
            }

            m_tooltipService.ShowTooltipOnPointer(Tooltip_ValidTarget);
        }

        /// <summary>
        /// Works as a three-way switch. A click while picking cancels picking, and a click while
        /// attached detaches by requesting a null parent. Any other click starts picking. The
        /// visuals change later, through AttachChanged.
        /// </summary>
        protected override void OnClicked()
        {
            if (IsSelectingAttach)
            {
                IsSelectingAttach = false;
                return;
            }

            if (m_attachHandler.IsAttached)
            {
                m_attachHandler.RequestAttachSelectable(null);
                return;
            }

            StartAttachSelection();
        }

        private void StartAttachSelection()
        {
            IsSelectingAttach = true;
        }

        /// <summary>
        /// Clicks outside picking mode, and clicks on targets that fail either check, are ignored,
        /// so picking goes on until a valid, supported selectable is clicked.
        /// </summary>
        private async void OnSelectableClicked(HitEventData eventData)
        {
            if (!IsSelectingAttach)
                return;

            if (!IsValidTarget(eventData.TargetSelectable))
                return;

            if (!IsSupportedTarget(eventData.TargetSelectable))
                return;

            m_attachHandler.RequestAttachSelectable(eventData.TargetSelectable);

            // Leaving picking mode after a short delay keeps selection blocked until the current
            // click has been handled.
            await Task.Delay(1);
            IsSelectingAttach = false;
        }

        private void AttachChanged(Selectable attachParent)
        {
            m_attachParent = attachParent;

            SetToggle(m_attachParent != null);
        }

        /// <summary>
        /// A target is invalid if it has the same TargetID as the menu's own target, or if it is
        /// already one of that target's attach children.
        /// </summary>
        private bool IsValidTarget(Selectable target)
        {
            if (m_contextMenu.TargetSelectable.TargetID == target.TargetID)
                return false;

            if (m_contextMenu.TargetSelectable.AttachChildren.Contains(target))
                return false;

            return true;
        }

        /// <summary>
        /// Rejects log, log set, core, core set, target and information point view models. A target
        /// with no view model counts as supported.
        /// </summary>
        private bool IsSupportedTarget(Selectable target)
        {
            if (target.TryGetViewModel(out var viewModel))
            {
                if (viewModel is LanraTix.Geology.Unity.Viewer.ViewModels.LogViewModel)
                    return false;

                if (viewModel is LanraTix.Geology.Unity.Viewer.ViewModels.LogSetViewModel)
                    return false;

                if (viewModel is LanraTix.Geology.Unity.Viewer.ViewModels.CoreViewModel)
                    return false;

                if (viewModel is LanraTix.Geology.Unity.Viewer.ViewModels.CoreSetViewModel)
                    return false;

                if (viewModel is LanraTix.Geology.Unity.Viewer.ViewModels.TargetViewModel)
                    return false;

                if (viewModel is LanraTix.Platform.Unity.InformationPoints.InformationPointViewModel)
                    return false;
            }

            return true;
        }
    }
}
