/*
 * Keeps a colour-set legend panel in step with the selected item. Awake subscribes to selection,
 * the legend service's visibility and view-model events, unit-system changes and project load and
 * close, and OnDestroy removes each of these. A selected IItemViewModel is stored through the
 * ItemViewModel setter, which moves the change listeners onto it. SetSelectedItem then reads its
 * colour set and inversion, writes its item id back to the legend service and feeds
 * ColorsetLegendFactory output into ColorsetLegend. Later property, log-set and unit changes
 * refresh the legend through UpdateCurrentViewModel on the main thread.
 */
using System.ComponentModel;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.MRTK.UIControl.ProjectPanels.Helpers;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTixPlatform.Geology.Unity.Tools.ColorsetLegend;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Zenject;

namespace Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools
{
    /// <summary>
    /// ColorsetLegendTool of the plattform Tool Panel UI. Provides the hook between the panel and MRTK.
    /// </summary>
    public class ColorsetLegendTool : MonoBehaviour, IProjectLoadHandler
    {
        #region Construct

        /// <summary>
        /// Zenject calls this to supply the services. Awake dereferences them, so injection has to
        /// happen before Awake.
        /// </summary>
        [Inject]
        void Construct(ISelectHoverService selectHoverService, ILegendService legendService, IProjectLoadAndCloseEventsService projectLoadAndCloseService, IUnitSystemService unitSystemService, IUnityThreadHelperService unityThreadHelperService)
        {
            m_selectHoverService = selectHoverService;
            m_legendService = legendService;
            m_projectLoadAndCloseService = projectLoadAndCloseService;
            m_unitSystemService = unitSystemService;
            m_unityThreadHelperService = unityThreadHelperService;
        }
        #endregion
        #region Private fields

        [SerializeField] private GameObject m_colorSetLegendTool;
        [SerializeField] private ColorsetLegend m_colorSetLegend;

        private ISelectHoverService m_selectHoverService;
        private IItemViewModel m_itemViewModel;
        private IProjectLoadAndCloseEventsService m_projectLoadAndCloseService;
        private ILegendService m_legendService;
        private IUnitSystemService m_unitSystemService;
        private IUnityThreadHelperService m_unityThreadHelperService;

        private ColorsetLegendFactory m_colorsetLegendFactory;
        /// <summary>
        /// Last item id string reported by the legend service. OnProjectLoad only checks that it is
        /// non-empty and then uses the current selection, not this value.
        /// </summary>
        private string ItemViewModelString;

        #endregion
        #region Public fields

        public IItemViewModel ItemViewModel
        {
            get { return m_itemViewModel; }
            set
            {
                // Reassigning the current view model returns here, so its handlers are not
                // subscribed twice.
                if (value == m_itemViewModel)
                    return;

                //Unbind listener
                if (m_itemViewModel != null)
                {
                    m_itemViewModel.PropertyChanged -= OnPropertyChanged;

                    // The log-set update handler is only attached when the view model is a
                    // LogSetViewModel with an Item, and it is detached under the same test.
                    if (m_itemViewModel is LogSetViewModel logSetItemViewModel && logSetItemViewModel.Item != null)
                    {
                        logSetItemViewModel.Item.OnLogSetUpdated -= UpdateCurrentViewModel;
                    }
                }

                //Bind new viewModel
                if (value != null)
                {
                    value.PropertyChanged += OnPropertyChanged;

                    if (value is LogSetViewModel logGroupIVM && logGroupIVM.Item != null)
                    {
                        logGroupIVM.Item.OnLogSetUpdated += UpdateCurrentViewModel;
                    }
                }

                m_itemViewModel = value;
            }
        }

        /// <summary>
        /// Neither property is ever assigned, so both read 0.
        /// </summary>
        public int ProjectLoadCallbackIndex { get; }
        public int ProjectCloseCallbackIndex { get; }
        #endregion
        #region MonoBehaviour

        public virtual void Awake()
        {
            m_selectHoverService.OnSelected += OnSelected;

            m_projectLoadAndCloseService.Register(this);
            m_legendService.OnLegendVisible += ToggleLegend;
            m_legendService.OnViewModelChanged += SetItem;
            m_unitSystemService.UnitSystemChanged += OnUnitSystemChanged;

            // check if there should be an initial selected item
            if (m_legendService.ItemViewModel != null)
            {
                // SetItem only records the id string; nothing is drawn until a selection or a
                // project load.
                SetItem(this, m_legendService.ItemViewModel);
            }

            // set initial legend visibility
            ToggleLegend(m_legendService.LegendVisible);

            // Created last; SetSelectedItem returns early while this is null.
            m_colorsetLegendFactory = new ColorsetLegendFactory();
        }

        public virtual void OnDestroy()
        {
            m_selectHoverService.OnSelected -= OnSelected;

            m_projectLoadAndCloseService.UnRegister(this);
            m_legendService.OnLegendVisible -= ToggleLegend;
            m_legendService.OnViewModelChanged -= SetItem;
            m_unitSystemService.UnitSystemChanged -= OnUnitSystemChanged;
        }
        #endregion
        private void OnSelected(Selectable selectable)
        {
            if (selectable == null)
                return;

            if (!selectable.IsViewModel)
                return;

            // Only an output that is an IItemViewModel is used; null or any other type leaves the
            // current view model and the legend unchanged.
            selectable.TryGetViewModel(out IGameObjectViewModel ivm);
            if (ivm is IItemViewModel peIvm)
            {
                ItemViewModel = peIvm;
                SetSelectedItem(ItemViewModel);
            }
        }

        private void SetItem(object sender, string itemViewModel)
        {
            ItemViewModelString = itemViewModel;
        }

        public void OnProjectLoad()
        {
            // check if there should be an initial selected item
            if (!string.IsNullOrEmpty(ItemViewModelString) && m_selectHoverService.CurrentSelection != null)
            {
                if (m_selectHoverService.CurrentSelection.TryGetViewModel(out IGameObjectViewModel vm))
                {
                    if (vm is IItemViewModel peIVM)
                    {
                        ItemViewModel = peIVM;
                        SetSelectedItem(ItemViewModel);
                    }
                }
            }
        }

        private void UpdateCurrentViewModel()
        {
            // An empty property name never matches the time-step early-out in SetSelectedItem, so
            // these callers always get a full refresh.
            UpdateCurrentViewModel(string.Empty);
        }

        private void UpdateCurrentViewModel(string propertyName)
        {
            // Unity objects in the legend must be updated on the main thread. ItemViewModel is
            // read when the action runs, so a view model cleared in the meantime skips the
            // refresh.
            m_unityThreadHelperService.EnsureMainThread(() =>
            {
                if (ItemViewModel != null)
                {
                    SetSelectedItem(ItemViewModel, propertyName);
                }
            });
        }

        private void OnUnitSystemChanged(object sender, UnitSystemEventArgs e)
        {
            UpdateCurrentViewModel();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateCurrentViewModel(e.PropertyName);
        }

        /// <summary>
        /// Only IPropertyItemViewModel and LogSetViewModel supply a colour set and inversion. Any
        /// other item type is drawn with an empty colour set and no inversion, and is not written
        /// back to the legend service.
        /// </summary>
        private void SetSelectedItem(IItemViewModel selectedItemViewModel, string changedPropertyName = "")
        {
            // handles initial selection, and sevice selection change event
            if (selectedItemViewModel == null || m_colorsetLegendFactory == null || m_colorSetLegend == null || m_legendService == null)
                return;

            // if IProperty there should always be a selected property
            IProperty property = ModelConnectionPropertyHelper.GetActiveProperty(selectedItemViewModel);

            string colorSet = string.Empty;
            bool invert = false;

            // get colorset on item / variable level
            if (selectedItemViewModel is IPropertyItemViewModel peIvm)
            {
                // avoid restetting state, make sure this listener is not invoked
                if (!string.IsNullOrEmpty(changedPropertyName) && changedPropertyName == nameof(Grid3DViewModel.PropertyTimeStep))
                    return;

                // A null selected property yields an empty colour set and no inversion through the
                // null-conditional reads.
                IPropertyViewModel propertViewModel = peIvm.GetSelectedProperty();
                colorSet = propertViewModel?.ColorSet ?? string.Empty;
                invert = propertViewModel?.InvertRange ?? false;

                // A view model without an item returns before the legend is redrawn, so the legend
                // keeps its previous content.
                if (selectedItemViewModel.Item == null)
                    return;

                m_legendService.ItemViewModel = (string)selectedItemViewModel.Item.ItemId;
            }
            else if (selectedItemViewModel is LogSetViewModel logSetItemViewModel)
            {
                colorSet = logSetItemViewModel.ColorSet;
                invert = logSetItemViewModel.InvertRange;

                if (selectedItemViewModel.Item == null)
                    return;

                m_legendService.ItemViewModel = (string)selectedItemViewModel.Item.ItemId;
            }

            // create and update the legend based on the item types and properties
            ColorsetLegendValues legend = m_colorsetLegendFactory.Create(selectedItemViewModel);
            // The active property, the item's colour and the factory's UseColor flag are passed
            // along with the colour set and inversion.
            m_colorSetLegend.UpdateLegend(property, legend, colorSet, selectedItemViewModel.Color,
                legend.UseColor, invert);
        }

        /// <summary>
        /// Also serves as the handler for the legend service's visibility event.
        /// </summary>
        public void ToggleLegend(bool toggle)
        {
            m_colorSetLegendTool.SetActive(toggle);
        }

        public void OnProjectClose()
        {
            // Setting null detaches the listeners. The panel is hidden whatever the service's
            // visibility, and ItemViewModelString is left as it is.
            ItemViewModel = null;
            m_colorSetLegendTool.SetActive(false);
        }
    }
}
