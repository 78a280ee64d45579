namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector.AdminSettings
{
    using TMPro;
    using UnityEngine;
    using Zenject;

#pragma warning disable 649

    /// <summary>
    /// The aden inspector name handler. Will set the name of the admin group in the inspector.
    /// </summary>
    public class AdminInspectorName : MonoBehaviour
    {
        /// <summary>
        /// A reference to the text meshpro component of the name object
        /// </summary>
        [SerializeField]
        private TMP_Text m_adminName;

        private IExplorerService m_explorerService;

        [Inject]
        private void Construct(IExplorerService explorerService)
        {
            this.m_explorerService = explorerService;
        }

        /// <summary>
        /// Nothing is replayed on Awake, so the label changes only on the next selection event.
        /// </summary>
        private void Awake()
        {
            this.m_explorerService.InspectorItemSelected += this.OnInspectorItemSelected;
        }

        private void OnDestroy()
        {
            this.m_explorerService.InspectorItemSelected -= this.OnInspectorItemSelected;
        }

        private void OnInspectorItemSelected(InspectorSelection inspectorSelection)
        {
            // Selections that are not admin groups leave the last admin name in place.
            if (inspectorSelection is InspectorAdminViewModelGroup inspectorAdminViewModelGroup)
            {
                // This assumes the group always carries an AdminViewModel; a null one would throw.
                m_adminName.text = inspectorAdminViewModelGroup.AdminViewModel.Name;
            }
        }
    }
}
