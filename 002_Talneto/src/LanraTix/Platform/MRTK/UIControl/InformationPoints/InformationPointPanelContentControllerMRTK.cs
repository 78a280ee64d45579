/*
 * Keeps the content item objects under an information point panel in step with the content
 * references reported by an InformationPointBehaviour. Each ContentReferencesChanged call stores
 * the new list and raises a dirty flag. OnContainerOpened, run from the change handler and from
 * the panel's OnPanelStartOpen event, compares that list with the dictionary of items already
 * built. It creates objects for new references through InfoPointContentFactory and destroys those
 * for references no longer listed. Each created item carries a click callback that hands the
 * attachment id to the holo window item service. Listeners are attached in Awake and detached in
 * OnDestroy.
 */
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.UIControl.Factories;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTix.Platform.Unity.Windows;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talneto.LanraTix.Client.Data.Repository;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Unity.InformationPoints;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Platform.MRTK.UIControl.InformationPoints
{
    /// <summary>
    /// Controls the content and behavior for a <see cref="InformationPointPanelMRTK"/>
    /// </summary>
    public class InformationPointPanelContentControllerMRTK : MonoBehaviour
    {
        public InformationPointBehaviour contentBehaviour;
        public InformationPointPanelMRTK panel;
        public Transform ContentParent;
        /// <summary>
        /// Maps each reference that currently has a built object to that object; it is the record
        /// used to tell new references from stale ones.
        /// </summary>
        public Dictionary<IContentItemReference, GameObject> m_activeContentItems = new Dictionary<IContentItemReference, GameObject>();

        public Vector3 spawnOffset = new Vector3(1f, 0.2f, 0);

        private IProjectContentService m_contentService;
        private IHoloWindowService m_holoWindowService;
        private IHoloWindowItemService m_holoWindowItemService;

        private IInformationPointContentService m_infoPointContentService;

        /// <summary>
        /// The most recent list from ContentReferencesChanged; the handler stores the passed list
        /// object itself, not a copy.
        /// </summary>
        private List<IContentItemReference> m_lastSetContentItems = new List<IContentItemReference>();
        /// <summary>
        /// Starts true so the first OnContainerOpened builds the items even if no change event has
        /// arrived yet; each pass clears it.
        /// </summary>
        private bool m_itemsChanged = true;

        #region Unity Inherited Methods
        private void Awake()
        {
            m_contentService = ServiceContainer.Instance.GetService<IProjectContentService>();
            m_holoWindowService = ServiceContainer.Instance.GetService<IHoloWindowService>();
            m_holoWindowItemService = ServiceContainer.Instance.GetService<IHoloWindowItemService>();

            m_infoPointContentService = ServiceContainer.Instance.GetService<IInformationPointContentService>();

            // Subscribing here means panel and contentBehaviour have to be assigned before this
            // component awakes.
            AddListeners();
        }

        private void Start()
        {
            RefreshItemContainer();
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }
        #endregion

        #region Listeners
        private void AddListeners()
        {
            panel.OnPanelStartOpen += OnContainerOpened;
            contentBehaviour.ContentReferencesChanged += OnContentItemsChanged;
        }

        private void RemoveListeners()
        {
            panel.OnPanelStartOpen -= OnContainerOpened;
            contentBehaviour.ContentReferencesChanged -= OnContentItemsChanged;
        }
        #endregion

        #region Events

        /// <summary>
        /// The last time the items got set, we get the new item list.
        /// We wait until the panel opens to show the changes.
        /// </summary>
        /// <param name="newItems"></param>
        private async void OnContentItemsChanged(List<IContentItemReference> newItems)
        {
            // Nothing opens the panel (OnPanelStartOpen is never raised), so the items are built as
            // the changes arrive.
            m_itemsChanged = true;
            m_lastSetContentItems = newItems;

            OnContainerOpened();

            RefreshItemContainer();
        }

        private void OnContainerOpened()
        {
            // Without a pending change the diff is skipped, so repeated opens rebuild nothing.
            if (!m_itemsChanged)
                return;
            m_itemsChanged = false;

            // Differences are collected first because adding to or removing from
            // m_activeContentItems while enumerating it would throw.
            List<IContentItemReference> referenceDiff = new List<IContentItemReference>();

            // Finds references listed now but not yet built. Example: active {A, B} and new list
            // [B, C] add C here.
            for (int i = 0; i < m_lastSetContentItems.Count; i++)
            {
                if (!m_activeContentItems.ContainsKey(m_lastSetContentItems[i]))
                {
                    referenceDiff.Add(m_lastSetContentItems[i]);
                }
            }

            // Finds built references no longer listed; in the same example this adds A, giving the
            // diff [C, A], while B is left untouched.
            foreach (var activeItem in m_activeContentItems)
            {
                if (!m_lastSetContentItems.Contains(activeItem.Key))
                    referenceDiff.Add(activeItem.Key);
            }


            DebugTools.Log($"Info point panel items changed:[{referenceDiff.Count}] - [{m_lastSetContentItems.Count}] / [{m_activeContentItems.Count}]");

            foreach (var referenceKey in referenceDiff)
            {
                // Null entries are skipped in both directions.
                if (referenceKey == null)
                    continue;
                
                // Membership in the new list decides the direction: a listed reference is created,
                // any other is destroyed.
                if (m_lastSetContentItems.Contains(referenceKey))
                {
                    // We need to add this object in
                    var itemObj = CreateContentItem(referenceKey);
                    // SetParent keeps the world transform, so the local scale, rotation and
                    // position are reset afterwards to place the item at the parent's origin and
                    // at the parent's scale.
                    itemObj.transform.SetParent(ContentParent);
                    itemObj.transform.localScale = Vector3.one;
                    itemObj.transform.localEulerAngles = Vector3.zero;
                    itemObj.transform.localPosition = Vector3.zero;
                    itemObj.gameObject.SetActive(true);

                    m_activeContentItems.Add(referenceKey, itemObj);
                }
                else
                {
                    // We need to remove this object
                    RemoveContentItem(referenceKey);
                }
            }

            RefreshItemContainer();
        }
        #endregion

        #region Content Editing

        private void RefreshItemContainer()
        {
        }

        private void RemoveContentItem(IContentItemReference value)
        {
            // TryGetValue turns removal of an unknown reference into a no-op.
            if (m_activeContentItems.TryGetValue(value, out var contentItem))
            {
                Destroy(contentItem);

                // The entry is dropped after Destroy so the dictionary no longer reports the
                // reference as built.
                m_activeContentItems.Remove(value);
            }
        }

        /// <summary>
        /// This method triggers when a Content item in the info point has
        /// been clicked. With the model in question, we can trigger the associated window opening.
        /// We must configure a method for this content item that takes in an attachmodel and calls the attachment manager service for the
        /// content retriever
        /// </summary>
        /// <param name="model"></param>
        private async Task OnClickContentItem(AttachmentModel model)
        {
            // Only the attachment id is passed on; the service is used through its concrete
            // HoloWindowItemService type.
            await (m_holoWindowItemService as HoloWindowItemService).GetAttachment(model.Id);
        }

        private GameObject CreateContentItem(IContentItemReference obj)
        {
            // The reference prefix picks how the attachment model is looked up; a prefix matching
            // neither kind yields null.
            if (obj.Prefix == TimelineContentReference.PrefixString)
            {
                return CreateTimelineContentItem(obj);
            }

            if (obj.Prefix == FilepathContentReference.PrefixString)
            {
                return CreateFileReferenceItem(obj);
            }

            return null;
        }

        private GameObject CreateFileReferenceItem(IContentItemReference obj)
        {
            // File references resolve their model from the repository source by ContentID, and
            // that ContentID is handed to the factory.
            AttachmentModel attachmentModel = m_contentService.GetAttachmentModelFromRepoSource(obj.ContentID);

            return new InfoPointContentFactory(obj.ContentID, attachmentModel.FileName, attachmentModel, OnClickContentItem).Create(true);
        }

        private GameObject CreateTimelineContentItem(IContentItemReference obj)
        {
            // Timeline references look the model up directly, and the model's own Id is handed to
            // the factory.
            AttachmentModel attachmentModel = m_contentService.GetAttachmentModel(obj.ContentID);

            return new InfoPointContentFactory(attachmentModel.Id, attachmentModel.FileName, attachmentModel, OnClickContentItem).Create(true);
        }

        #endregion Content Editing
    }

}
