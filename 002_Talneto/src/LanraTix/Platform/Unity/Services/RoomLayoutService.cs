/*
 * Manages room layouts, with one instance per configured layout prefab, parented under the
 * project's 3D space and kept inactive until chosen. On project load the layouts are built, and
 * the master client activates the one at ActiveLayoutIndex. ChangeConfiguration switches the
 * active layout, saves the index through the serialization manager and raises LayoutChanged.
 * SendConfigurationIndex only dispatches a command carrying the index and does not switch anything
 * itself. As a serialization handler the class stores and restores the selected index, and
 * FillAllSlots moves waiting windows into free slots of the active layout.
 */
using Assets.Talneto.LanraTix.Platform.Unity.Layouts;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.Serialization;
using Talneto.LanraTix.Geology.Unity.Serialization;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.Utils;
using Talneto.LanraTix.Platform.Unity.Configurations;
using Talneto.LanraTix.Platform.Unity.Layouts;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using Talneto.LanraTix.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Windows;
using Talneto.LanraTix.Platform.Unity.SpaceConfigurations.Commands.Dtos;
using Talneto.LanraTix.Platform.Unity.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Services
{
	public class RoomLayoutService : IRoomLayoutService, ISerializationHandler, IProjectLoadHandler, IProjectCloseHandler
	{
		private IProjectService m_projectService;
		private ICommandBusWithSync m_commandBusWithSync;
		private ISerializationManager m_serializationManager;
		private IPresentationSetupService m_presentationSetupService;
		private ILoadingPermissionService m_loadingPermissionService;
		private ApplicationType m_applicationType;
		public List<LayoutConnection> LayoutConnections { get; set; }
		public int ActiveLayoutIndex { get; set; }
		public LayoutHelper LayoutHelper { get; set; }
		public List<LayoutHelper> LayoutHelpers { get; set; } = new List<LayoutHelper>();

		public Action<int> LayoutChanged { get; set; }
		public int ProjectLoadCallbackIndex { get; }
		public int ProjectCloseCallbackIndex { get;}

		private LanraTixLayoutConfiguration m_lanraTixLayoutConfiguration;
		/// <summary>
		/// Resources path of a prefab whose LanraTixLayoutConfiguration lists the layout prefabs;
		/// if the load returns null, the constructor's GetComponent call throws.
		/// </summary>
		private readonly string m_configLocation = "Prefabs/Config/LanraTixLayoutConfiguration";

		public RoomLayoutService(IProjectService projectService, ICommandBusWithSync commandBusWithSync, 
			ISerializationManager serializationManager, IPresentationSetupService presentationSetupService, 
			ILoadingPermissionService loadingPermissionService, ApplicationType applicationType)
		{
			m_projectService = projectService;
			m_commandBusWithSync = commandBusWithSync;
			m_serializationManager = serializationManager;
			m_presentationSetupService = presentationSetupService;
			m_loadingPermissionService = loadingPermissionService;
			m_applicationType = applicationType;

			GameObject configGameObject = Resources.Load(m_configLocation) as GameObject;
			m_lanraTixLayoutConfiguration = configGameObject.GetComponent<LanraTixLayoutConfiguration>();

			LayoutConnections = new List<LayoutConnection>();
		}

		public void OnProjectLoad()
		{
			GetLayouts();
			if (m_loadingPermissionService.IsMasterClient())
			{
				// This index depends on GetLayouts having built more helpers than
				// ActiveLayoutIndex.
				LayoutHelper = LayoutHelpers[ActiveLayoutIndex];
				LayoutHelper.gameObject.SetActive(true);
			}
		}

		public void OnProjectClose()
		{
			//clear on close of project
			if (m_applicationType == ApplicationType.ARFOUNDATION)
				LayoutHelpers.Clear();

			// With no active layout there are no slots to reset.
			if (LayoutHelper == null)
				return;

			// Each slot of the active layout is reset before the layout is hidden and the
			// reference is dropped, so the next load picks its layout afresh.
			foreach (LayoutSlot slot in LayoutHelper.Outlines)
			{
				slot.ResetSlot();
			}

			LayoutHelper.gameObject.SetActive(false);
			LayoutHelper = null;
		}


		private void GetLayouts()
		{
			// A null first entry, which is how Unity reports a destroyed object, means the
			// instances are gone, so the list is emptied and rebuilt.
			if(LayoutHelpers.Count >= 1 && LayoutHelpers[0] == null)
				LayoutHelpers.Clear();

			// A helper count equal to the number of configured options is taken as already built;
			// for example, three options and three helpers return early, so the layouts are not
			// instantiated again.
			if (LayoutHelpers.Count == m_lanraTixLayoutConfiguration.ConfigurationOptions.Count)
				return;
			
			// The list is replaced rather than cleared, which drops stale entries, and each new
			// instance starts inactive.
			LayoutHelpers = new List<LayoutHelper>();
			foreach (GameObject layout in m_lanraTixLayoutConfiguration.ConfigurationOptions)
			{
				GameObject layoutInstance = GameObject.Instantiate(layout, m_projectService.Space3D.transform);
				layoutInstance.SetActive(false);
				LayoutHelpers.Add(layoutInstance.GetComponent<LayoutHelper>());
			}
		}

		public void SendConfigurationIndex(int index)
		{
			// Only sends the index as a command on the synchronised bus; no layout changes here.
			ChangeLayoutCommandDto changeLayoutCommandDto = new ChangeLayoutCommandDto(){Index = index};
			m_commandBusWithSync.DispatchAsync(changeLayoutCommandDto);
		}

		public void ChangeConfiguration(int index)
		{
			GetLayouts();

			if (LayoutHelper != null)
			{
				LayoutHelper.gameObject.SetActive(false);
			}

			// An index past the end falls back to the first layout; for example, index 5 with
			// three layouts selects 0.
			int i = index < LayoutHelpers.Count ? index : 0;
			LayoutHelper = LayoutHelpers[i];
			
			// Spectators still track the selected layout and its index but are never shown it.
			if (!m_presentationSetupService.IsSpectator)
			{
				LayoutHelper.gameObject.SetActive(true);
				LayoutHelper.ShowLayout();
			}
			
			ActiveLayoutIndex = i;
			// ActiveLayoutIndex is set before this write, and Convert reads it when filling the
			// DTO.
			m_serializationManager.WriteServiceDto(this, m_serializationManager.FullPathBase);
			LayoutChanged?.Invoke(i);
		}

		public async void FillAllSlots()
		{
			// Each free slot takes the first connection that has no slot yet and may use slots;
			// ownership of its window is requested before it animates, and the short delays
			// stagger the moves before the outlines are hidden.
			foreach (LayoutSlot slot in LayoutHelper.Outlines)
			{
				if(slot.IsOccupied)
					continue;
				if (LayoutConnections.Any(x =>  x.LayoutSlot == null && x.CanUseLayoutSlots))
				{
					LayoutConnection connection = LayoutConnections.First(x => x.LayoutSlot == null && x.CanUseLayoutSlots);
					connection.LayoutSlot = slot;
					await Singleton<GenericNetworkManager>.Instance.RequestOwnership(connection.Parent.gameObject, 5);
					connection.AnimateWindow();

					await Task.Delay(100);
				}
			}

			await Task.Delay(500);
			LayoutHelper.HideOutlines();
		}

		public void Reset()
		{
			LayoutConnections.Clear();
		}

		public async void ResetToDefaults()
		{
			await Task.Delay(100);
			ChangeConfiguration(0);
			LayoutConnections.Clear();
		}

		public Type GetDtoType()
		{
			return typeof(RoomLayoutServiceDto);
		}

		public string ProvideID()
		{
			return "RoomLayoutService";
		}

		public IDto Convert(IDto dto)
		{
			// Convert and ConvertBack both cast directly, so a DTO of any other type throws an
			// InvalidCastException.
			RoomLayoutServiceDto layoutDto = (RoomLayoutServiceDto)dto;
			layoutDto.SelectedLayoutIndex = ActiveLayoutIndex;
			return layoutDto;
		}

		public void ConvertBack(object dto)
		{
			RoomLayoutServiceDto layoutDto = (RoomLayoutServiceDto)dto;
			// Restoring goes through ChangeConfiguration, so it also shows the layout, writes the
			// index back and raises LayoutChanged.
			ChangeConfiguration(layoutDto.SelectedLayoutIndex);
		}
	}
}
