/*
 * Presents an information point item to the view layer as a serializable item view model with
 * change notifications. Construction resolves the content services, marks items whose Category is
 * exactly the literal user-generated value, and passes the rest to the item base. Each Reconcile
 * copies depth, text and owner id from the item and reloads the text of every attached file into
 * two parallel lists. Property setters raise OnPropertyChanged only when the stored value actually
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTix.Platform.Unity.ViewModelAdmin;
using UnityEngine;
using Object = System.Object;

namespace Talneto.LanraTix.Platform.Unity.InformationPoints
{
    [Serializable]
    public class InformationPointViewModel : ItemViewModel<InformationPoint>
    {
        /// <summary>
        /// Uses the info point entry of the visibility settings held by the base class.
        /// </summary>
        protected override Visibility DefaultVisibility => m_visibility.InfoPoint;

        /// <summary>
        /// Field initializers run before the base constructor, so both services are resolved from
        /// the container before any base setup.
        /// </summary>
        protected readonly IInformationPointContentService m_contentService =
            ServiceContainer.Instance.GetService<IInformationPointContentService>();

        protected readonly IProjectContentService m_projectContentService =
            ServiceContainer.Instance.GetService<IProjectContentService>();

        /// <summary>
        /// Holds the same file contents as FileContent, in the same order, rebuilt on every
        /// Reconcile.
        /// </summary>
        public List<string> m_repoContent = new List<string>();

        public RangeEnabledObservableCollection<string> FileContent = new RangeEnabledObservableCollection<string>();
        
        public InformationPointViewModel(InformationPoint item,
            IScalingService scalingService,
            IDisplayService displayService,
            IProjectService projectService,
            IUnitSystemService unitSystemService,
            DefaultVisibilitySettings visiblity,
            Geology.Unity.Services.Interfaces.IColorSetService colorSetService,
            IUnityThreadHelperService threadHelper,
            IAdminViewModelRegistrationService adminService,
            ICommandBusWithSync commandBusWithSync) : base(item, scalingService,
            displayService, projectService, unitSystemService, visiblity, colorSetService, threadHelper,
            commandBusWithSync)
        {
            // Exact, case-sensitive string comparison; any other category leaves the flag false.
            // The field is set directly, so no change event is raised during construction.
            if (item.Category == "UserGenerated")
            {
                m_isUserGenerated = true;
            }
        }

        private bool m_isLabel;

        public bool IsLabel
        {
            get { return m_isLabel; }
            set
            {
                // Repeated writes of the same value are ignored, so listeners are notified only on
                // real changes.
                if (value == m_isLabel) return;
                m_isLabel = value;
                OnPropertyChanged(nameof(IsLabel));
            }
        }

        private bool m_isUserGenerated;

        public bool IsUserGenerated
        {
            get { return m_isUserGenerated; }
            set
            {
                if (value == m_isUserGenerated) return;
                m_isUserGenerated = value;
                OnPropertyChanged(nameof(IsUserGenerated));
            }
        }

        private string m_ownerItemId;
        public string OwnerItemId
        {
            get { return m_ownerItemId; }
            set
            {
                if (value == m_ownerItemId) return;
                m_ownerItemId = value;
                OnPropertyChanged(nameof(OwnerItemId));
            }
        }
        
        private Vector3 m_localPosition;
        public Vector3 LocalPosition
        {
            get { return m_localPosition; }
            set
            {
                // Positions closer than 0.001 units count as unchanged: moving from (0,0,0) to
                // (0,0,0.0005) raises no event, while (0,0,0.002) does.
                if (Vector3.Distance(m_localPosition, value) < 0.001f ) return;
                m_localPosition = value;
                OnPropertyChanged(nameof(LocalPosition));
            }
        }

        private string m_textContent;

        public string TextContent
        {
            get { return m_textContent; }
            set
            {
                if (value == m_textContent) return;
                m_textContent = value;
                OnPropertyChanged(nameof(TextContent));
            }
        }

        private string m_fileReferences;

        public string String_FileReferences
        {
            get { return m_fileReferences; }
            set
            {
                if (value == m_fileReferences) return;
                m_fileReferences = value;
                OnPropertyChanged(nameof(String_FileReferences));
            }
        }

        private float m_md;

        public float Md
        {
            get { return m_md; }
            set
            {
                // Exact float comparison, so any difference, however small, raises a change.
                if (value == m_md) return;
                m_md = value;
                OnPropertyChanged(nameof(Md));
            }
        }

        protected override void Reconcile()
        {
            base.Reconcile();
            DebugTools.Log(
                $"Reconciled InfoPoint: {Item.Name}: {Item.Location} -- {Location} -- {Item.MD} -- {Item.ItemId} -- {Item.Text} -- {this.Color} -- {TextContent}");
            // Each assignment goes through its property setter, so only fields whose value differs
            // from the item raise change events.
            Md = Item.MD;
            TextContent = Item.Text;
            // An item with no parent leaves OwnerItemId null.
            OwnerItemId = Item.Parent?.ItemId;

            // Collections are cleared first, so each reconcile holds only the current file contents.
            FileContent.Clear();
            m_repoContent.Clear();
            foreach (var file in Item.Files)
            {
                // The file is registered as repository content first; the path it reports is then
                // used to read that file's text.
                m_projectContentService.AddRepositoryContent(file, out var path);
                var content = m_contentService.GetStringFromReference(new FilepathContentReference(path));
                // Adding the same string to both lists keeps them index-aligned with Item.Files.
                FileContent.Add(content);
                m_repoContent.Add(content);
            }
        }
    }
}
