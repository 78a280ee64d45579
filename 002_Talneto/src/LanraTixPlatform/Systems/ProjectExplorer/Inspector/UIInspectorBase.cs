namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector
{
    using System.ComponentModel;
    using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
    using Talneto.LanraTix.Platform.Unity.Controllers;
    using Talneto.LanraTixPlatform.Geology.Unity.EditorTools;
    using NaughtyAttributes;
    using TMPro;
    using UnityEngine;
    using Zenject;

    /// <summary>
    /// Base script for an inspector class. Listens for the explorer selection events
    /// and updates the UI based on the current view model state.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class UIInspectorBase<T> : MonoBehaviour where T : IItemViewModel
    {
        /// <summary>
        /// The setting name to display
        /// </summary>
        [SerializeField]
        [OnValueChanged("NameChanged")]
        protected string m_settingName;

        /// <summary>
        /// The name tag to display in the UI
        /// </summary>
        [SerializeField]
        protected TMP_Text m_nameTag;

        /// <summary>
        /// Zenject injects this through Construct before Awake runs, and Awake relies on it being
        /// set.
        /// </summary>
        private IExplorerService m_explorerService;

        private T m_viewModel;

        /// <summary>
        /// This is true only when the current selection is a T that passes IsViewModelApplicable.
        /// Together with IsConditionFullfilled it decides whether the element is shown.
        /// </summary>
        private bool m_isViewModelValid;

        /// <summary>
        /// Initializes the UI with the inspector specific values and listeners.
        /// </summary>
        protected abstract void InitializeUI();

        /// <summary>
        /// Called when a property has changed.
        /// </summary>
        /// <param name="propertyName">the changed property name</param>
        protected abstract void OnPropertyChanged(string propertyName);

        /// <summary>
        /// Gets and sets the view model
        /// </summary>
        protected T ViewModel
        {
            get => this.m_viewModel;
            set
            {
                // Unsubscribing from the previous view model first keeps a replaced view model
                // from still driving this inspector.
                if (this.m_viewModel != null)
                {
                    this.m_viewModel.PropertyChanged -= OnPropertyChanged;
                }

                this.m_viewModel = value;
                if (this.m_viewModel != null)
                {
                    this.m_viewModel.PropertyChanged += OnPropertyChanged;
                }
            }
        }

        [Inject]
        private void Construct(IExplorerService explorerService)
        {
            this.m_explorerService = explorerService;
        }

        /// <summary>
        /// Awake is called when the script instance is being loaded. Registers the explorer service events.
        /// </summary>
        protected virtual void Awake()
        {
            // Subscribing and then replaying the current selection lets an inspector created after
            // a selection still show the right state.
            this.m_explorerService.InspectorItemSelected += this.OnInspectorItemSelected;
            this.OnInspectorItemSelected(this.m_explorerService.SelectedInspectorItem);
        }

        /// <summary>
        /// Unregisters the explorer service events.
        /// </summary>
        protected virtual void OnDestroy()
        {
            this.m_explorerService.InspectorItemSelected -= this.OnInspectorItemSelected;
            // The current view model can outlive this component, so its handler must be removed
            // here.
            if (this.m_viewModel != null)
            {
                this.m_viewModel.PropertyChanged -= OnPropertyChanged;
            }
        }

        /// <summary>
        /// Any selection that fails a check clears the valid flag but keeps the old ViewModel, so
        /// it stays subscribed until a new applicable one replaces it.
        /// </summary>
        private void OnInspectorItemSelected(InspectorSelection explorerSelection)
        {
            if (explorerSelection is InspectorSelectable inspectorSelectable &&
                inspectorSelectable.Selectable != null &&
                inspectorSelectable.Selectable.IsViewModel)
            {
                var viewModelTemp = inspectorSelectable.Selectable.ConnectedViewModel;
                if (viewModelTemp is T)
                {
                    var viewModel = (T)viewModelTemp;
                    if (this.IsViewModelApplicable(viewModel))
                    {
                        this.ViewModel = viewModel;
                        this.m_isViewModelValid = true;
                    }
                    else
                    {
                        this.m_isViewModelValid = false;
                    }
                }
                else
                {
                    this.m_isViewModelValid = false;
                }
            }
            else
            {
                this.m_isViewModelValid = false;
            }

            // SetUI runs for every selection, including invalid ones, so the element is hidden
            // whenever validity is lost.
            SetUI();
        }

        /// <summary>
        /// Determines if a condition is fullfilled
        /// </summary>
        /// <returns>Returns if true, the ui element will display, otherwise it will not.</returns>
        protected virtual bool IsConditionFullfilled()
        {
            return true;
        }

        /// <summary>
        /// Determines of the current view model is applicable.
        /// </summary>
        /// <returns>The inspector will only display if this method returns true.</returns>
        protected virtual bool IsViewModelApplicable(T viewModel)
        {
            return true;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(e.PropertyName);

            // Activity is recorded before the change so the UI is initialised only on a
            // hidden-to-shown transition, not on every property change.
            var inactiveBefore = !this.gameObject.activeSelf;

            // if the view model is ready and the condition is is fulfilled then activate the gameObject.
            this.gameObject.SetActive(this.m_isViewModelValid && this.IsConditionFullfilled());

            // initialize the UI based on the current view model state if the gameObject is activated
            if (inactiveBefore && this.gameObject.activeSelf)
            {
                this.InitializeUI();
            }
        }

        /// <summary>
        /// InitializeUI runs on every valid selection even if the element was already shown, so
        /// switching between two applicable items refreshes the values.
        /// </summary>
        private void SetUI()
        {
            // if the view model is ready and the condition is is fulfilled then activate the gameObject.
            this.gameObject.SetActive(this.m_isViewModelValid && this.IsConditionFullfilled());

            // initialize the UI based on the current view model state if the gameObject is activated
            if (this.m_isViewModelValid && this.IsConditionFullfilled())
            {
                this.InitializeUI();
            }
        }

        /// <summary>
        /// This is called by NaughtyAttributes when the name is edited in the inspector. It keeps
        /// the object name and the label in step, and a missing label is allowed.
        /// </summary>
        private void NameChanged()
        {
            this.gameObject.name = m_settingName;

            if (this.m_nameTag != null)
            {
                this.m_nameTag.text = m_settingName;
            }
        }
    }
}
