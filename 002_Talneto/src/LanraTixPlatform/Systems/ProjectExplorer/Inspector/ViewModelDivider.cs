namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector
{
    using Talneto.LanraTix.Platform.Unity.Controllers;
    using Talneto.LanraTix.Platform.Unity.Selection;
    using Talneto.LanraTixPlatform.Geology.Unity.EditorTools;
    using NaughtyAttributes;
    using System;
    using System.Linq;
    using TMPro;
    using Zenject;
    using UnityEngine;

    /// <summary>
    /// The view model divider will hide the gameobject if the inspector selection is invalid.
    /// </summary>
    public class ViewModelDivider : MonoBehaviour
    {
        /// <summary>
        /// The view model name to display
        /// </summary>
        [SerializeField]
        [StringInList(typeof(PropertyDrawerViewModelHelper), "AdminViewModelNames")]
        private string m_viewModelName;

        /// <summary>
        /// An array of excluded view model names
        /// </summary>
        [SerializeField]
        [StringInList(typeof(PropertyDrawerViewModelHelper), "AdminViewModelNames")]
        private string[] m_excludedViewModelNames;

        /// <summary>
        /// The name of this divider
        /// </summary>
        [SerializeField]
        [OnValueChanged("NameChanged")]
        private string m_dividerName;

        /// <summary>
        /// The name object
        /// </summary>
        [SerializeField]
        private TMP_Text m_nameTag;

        private IExplorerService m_explorerService;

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
            this.m_explorerService.InspectorItemSelected += this.OnInspectorItemSelected;
            this.OnInspectorItemSelected(this.m_explorerService.SelectedInspectorItem);
        }

        /// <summary>
        /// Unregisters the explorer service events.
        /// </summary>
        protected virtual void OnDestroy()
        {
            this.m_explorerService.InspectorItemSelected -= this.OnInspectorItemSelected;
        }

        /// <summary>
        /// An unresolvable view model name leaves this null, and the IsAssignableFrom call below
        /// would then throw.
        /// </summary>
        private void OnInspectorItemSelected(InspectorSelection explorerSelection)
        {
            var viewModelType = Type.GetType(this.m_viewModelName);

            // The && operators short-circuit, so the type checks and PassesCondition run only
            // after the selection is known to hold a view-model selectable.
            this.gameObject.SetActive(explorerSelection is InspectorSelectable inspectorSelectable &&
                                      inspectorSelectable.Selectable != null &&
                                      inspectorSelectable.Selectable.IsViewModel &&
                                      viewModelType.IsAssignableFrom(inspectorSelectable.Selectable.ConnectedViewModel.GetType()) &&
                                      !m_excludedViewModelNames.Contains(inspectorSelectable.Selectable.ConnectedViewModel.GetType().FullName) &&
                                      this.PassesCondition(((InspectorSelectable)explorerSelection)?.Selectable));
        }

        /// <summary>
        /// Checks a condition if this divider should display for the new given selectable.
        /// </summary>
        /// <param name="selectable"></param>
        /// <returns></returns>
        protected virtual bool PassesCondition(Selectable selectable)
        {
            return true;
        }

        private void NameChanged()
        {
            this.gameObject.name = m_dividerName;

            if (this.m_nameTag != null)
            {
                this.m_nameTag.text = m_dividerName;
            }
        }
    }
}
