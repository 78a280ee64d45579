/*
 * A surface view model for a boundary that takes its default visibility from the Boundary entry of
 * the visibility settings. It adds nothing beyond forwarding the boundary and all its services to
 * SurfaceViewModel, and it declares itself a context menu target and a probe target.
 */
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.ViewModelAdmin;
using Talneto.LanraTixPlatform.Systems.ContextMenus;
using Talneto.LanraTixPlatform.Systems.Probe;
using System;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Services;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;

namespace Talneto.LanraTix.Geology.Unity.Viewer.ViewModels
{
	[Serializable]
	public class BoundaryViewModel : SurfaceViewModel, IContextMenuTarget, IProbeTarget
	{
		protected override Visibility DefaultVisibility => m_visibility.Boundary;

		/// <summary>
		/// The parameters are passed to the base constructor in the same order, with the boundary
		/// taking the place of the surface item.
		/// </summary>
		public BoundaryViewModel(Boundary boundary,
			IScalingService scalingService, IDisplayService displayService, IProjectService projectService,
			IUnitSystemService unitSystemService,
			DefaultVisibilitySettings visiblity, IColorSetService colorSetService, IUnityThreadHelperService threadHelper, IControl3DService control3DService, ICommandBusWithSync commandBusWithSync)
			: base(boundary, scalingService, displayService, projectService, unitSystemService, visiblity, colorSetService, threadHelper, control3DService, commandBusWithSync)
		{
		}
	}
}
