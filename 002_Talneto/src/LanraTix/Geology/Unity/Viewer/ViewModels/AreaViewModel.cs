/*
 * An item view model for an Area that takes its default visibility from the Area entry of the
 * visibility settings. Its constructor forwards the area and its services to ItemViewModel<Area>,
 * which, unlike the surface view models, receives no 3D control service.
 */
using Talneto.LanraTix.Platform.Unity.ViewModelAdmin;
using System;
using Talneto.LanraTix.Geology.Unity.Services;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;

namespace Talneto.LanraTix.Geology.Unity.Viewer.ViewModels
{
	[Serializable]
	public class AreaViewModel : ItemViewModel<Area>
	{
		protected override Visibility DefaultVisibility => m_visibility.Area;

		/// <summary>
		/// The base call receives the area and the services in the order listed. adminService is
		/// not among the arguments handed to the base.
		/// </summary>
		public AreaViewModel(Area area,
			IScalingService scalingService, IDisplayService displayService,
			IProjectService projectService,
			IUnitSystemService unitSystemService,
			DefaultVisibilitySettings visiblity,
			IColorSetService colorSetService,
			IUnityThreadHelperService threadHelper,
			IAdminViewModelRegistrationService adminService,
			ICommandBusWithSync commandBusWithSync)
			: base(area, scalingService,
				displayService, projectService,
				unitSystemService, visiblity, colorSetService, threadHelper, commandBusWithSync)
		{
		}
	}
}
