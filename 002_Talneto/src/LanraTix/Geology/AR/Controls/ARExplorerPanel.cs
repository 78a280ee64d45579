/*
 * Builds a two-level list of scene data objects as ItemToggle entries under ItemsViewContent. At
 * the top level InitControls creates one toggle per object from GeologyServices.GetSortedList.
 * Clicking one drills into that object's child Selectables that its admin view model accepts, and
 * clicking one of those selects it through the hover service. m_level counts the depth and drives
 * the back button. m_itemToggles mirrors the toggles currently listed and is emptied whenever
 * DestroyChildren clears the list. Each project sync rebuilds the top-level list.
 */
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Geology.Unity.Application;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels;
using Talneto.LanraTix.Platform.AR.Controls;
using Talneto.LanraTix.Platform.Core.Data;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Zenject;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.Connections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UButton = UnityEngine.UI.Button;
using Selectable = Talneto.LanraTix.Platform.Unity.Selection.Selectable;
using Talneto.LanraTix.Geology.MRTK.Tools;
using System;

namespace Talneto.LanraTix.Geology.AR.Controls
{
	public class ARExplorerPanel : ARPanelBase
	{
		/// <summary>
		/// Header text for the top level; OnBackButton writes the same value back before showing it
		/// again.
		/// </summary>
		string m_levelName = "Data Explorer";

		[SerializeField]
		public GameObject ItemsViewContent = null;

		[SerializeField]
		public GameObject BackButton = null;

		[SerializeField]
		public GameObject HeaderText = null;

		/// <summary>
		/// Depth of the current listing: 0 for the top-level list, raised by one per drill-in and
		/// lowered by one per back press; any nonzero value shows the back button.
		/// </summary>
		private int m_level;
		/// <summary>
		/// Toggles in the current listing, used to skip a second toggle for the same view model;
		/// cleared together with the list children.
		/// </summary>
		private List<ItemToggle> m_itemToggles = new List<ItemToggle>();

		[Inject]
		ISelectHoverService m_selectHoverService;

		[Inject]
		IProjectService m_projectService;

		[Inject]
		IResourcesService m_resourcesService;

		/// <summary>
		/// Admin view model of the object last drilled into, whose Check decides which children are
		/// listed.
		/// </summary>
		IAdminViewModel m_selectedAdminViewModel;

	    private void ProjectControllerOnSynched(object sender, EventArgs e)
	    {
	        this.InitControls();
	    }

	    protected override void DoInitializePanel()
		{
		    // Subscribing here makes every later project sync rebuild the top-level list.
		    this.m_projectService.Synched+=this.ProjectControllerOnSynched;

			// m_level is still 0 at this point, so the back button starts hidden.
			SetLevel(m_levelName, m_level);
			InitControls();
		}

		protected override void OnReset()
		{
			DestroyChildren(ItemsViewContent);
		}

		//on destroy
	    private void OnDestroy()
	    {
	        // The null check and the reset to null make a second OnDestroy call do nothing.
	        if (this.m_projectService != null)
	        {
	            this.m_projectService.Synched -= ProjectControllerOnSynched;
                this.m_projectService = null;
            }
	    }

        private void InitControls()
		{
			// The list is cleared first so that a rebuild replaces the entries rather than adding
			// to them.
			DestroyChildren(ItemsViewContent);
				
			foreach (var adminGameObject in GeologyServices.GetSortedList())
			{
				IViewModelConnection adminConnection = adminGameObject.GetComponent<IViewModelConnection>();
				// Every listed object must carry an IViewModelConnection, or reading ViewModel
				// throws; the foreach variable is fresh per iteration, so each click lambda keeps
				// its own object.
				CreateGameObjectControllerVisibleButton(adminConnection.ViewModel, () => OnAdminButtonClicked(adminGameObject.gameObject));
			}
		}

		private void SetLevel(string levelText, int level)
		{
			HeaderText.GetComponent<Text>().text = levelText;
			// Example: level 0 hides the back button, level 1 or more shows it.
			BackButton.SetActive(level != 0);
		}
		
		void CreateGameObjectControllerVisibleButton(IGameObjectViewModel viewModel, UnityAction onButtonClick, Selectable selectable = null)
		{
			// A second request for a view model already listed is ignored, including its click
			// action and selectable.
			ItemToggle itemToggle = m_itemToggles.FirstOrDefault(i => i.GameObjectViewModel == viewModel);
			if (itemToggle != null) return;
			// instantiate object
			GameObject itemtoggleGameObject = Instantiate(m_resourcesService.Prefabs.ItemToggle);
			if (itemtoggleGameObject == null)
			{
				throw new NullReferenceException("Not able to instantiate ItemToggle");
			}
			// Setting parent keeps the world transform, so the local scale is reset to one
			// afterwards to undo the compensation for the parent's scale.
			itemtoggleGameObject.transform.parent = ItemsViewContent.transform;
			itemtoggleGameObject.transform.localScale = new Vector3(1f, 1f, 1f);

			// assign
			ItemToggle toggle = itemtoggleGameObject.GetComponent<ItemToggle>();
			toggle.GameObjectViewModel = viewModel;
			if (selectable != null)
			{
				toggle.SetSelectable(selectable);
			}
			toggle.AddListener(onButtonClick);
			m_itemToggles.Add(toggle);
		}

		private void OnAdminButtonClicked(GameObject adminObject)
		{
			// Objects without an AdminViewModelConnection give null here and leave the list and
			// level untouched.
			m_selectedAdminViewModel = adminObject.GetComponent<AdminViewModelConnection>()?.ViewModel;
			if (m_selectedAdminViewModel == null) return;

			// clear panels
			DestroyChildren(ItemsViewContent);

			// check which child elements conform to that type
			Selectable[] selectables = adminObject.GetComponentsInChildren<Selectable>(true);
			for (var i = 0; i < selectables.Length; i++)
			{
				var selectable = selectables[i];
				IGameObjectViewModel tempViewModel;
				if (selectable.TryGetViewModel(out tempViewModel))
				{
					// The cast gives null for view models that are not items, and that null is
					// handed to Check unchanged.
					IItemViewModel itemViewModel = tempViewModel as IItemViewModel;

					if (m_selectedAdminViewModel.Check(itemViewModel))
					{
						// selectable is declared inside the loop body, so each lambda selects its
						// own item.
						CreateGameObjectControllerVisibleButton(tempViewModel, () => {
							m_selectHoverService.SetSelection(selectable);
						}, selectable);
					}
				}
			}
			// update level
			m_level++;
			SetLevel(adminObject.name, m_level);
		}

		public void OnBackButton()
		{
			// One step back; from level 1 this returns to 0 and hides the back button, and the
			// top-level list is rebuilt in any case.
			m_level--;
			// x does not reset the header text and has no reference for "Data Explorer" so do it manually
			m_levelName = "Data Explorer";
			SetLevel(m_levelName, m_level);
			InitControls();
		}

		void DestroyChildren(GameObject go)
		{
			// Unity's Destroy takes effect after the current update, so the children stay in the
			// transform while this loop runs.
			foreach (Transform child in go.transform)
			{
				var toggle = child.GetComponent<ItemToggle>();
				// Children without an ItemToggle are left in place.
				if (toggle == null) continue;

				toggle.GameObjectViewModel = null;
				// Both the toggle's and its inner button's listeners are removed before the object
				// is destroyed.
				child.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
				toggle.TheButton.GetComponent<UButton>().onClick.RemoveAllListeners();
				Destroy(child.gameObject);
			}
			// Emptying the list resets the duplicate check for the next listing.
			m_itemToggles.Clear();
		}
	}
}
