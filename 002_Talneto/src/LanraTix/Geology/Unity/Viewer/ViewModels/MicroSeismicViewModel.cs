/*
 * Shows a MicroSeismic item through the surface view model. The constructor passes every argument,
 * including the 3D control service, straight to SurfaceViewModel and adds no state of its own. The
 * only change this class makes is where its default visibility comes from.
 */
using System;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTixPlatform.Systems.ContextMenus;
using Talneto.LanraTixPlatform.Systems.Probe;

namespace Talneto.LanraTix.Geology.Unity.Viewer.ViewModels
{
	/// <summary>
	/// View model for a micro seismic surface, with default visibility from the micro seismic
	/// setting.
	/// </summary>
	[Serializable]
	public class MicroSeismicViewModel : SurfaceViewModel, IContextMenuTarget, IProbeTarget
	{
		/// <summary>
		/// Reads the MicroSeismic entry of m_visibility, the base field that holds the visibility
		/// settings.
		/// </summary>
		protected override Visibility DefaultVisibility => m_visibility.MicroSeismic;

		public MicroSeismicViewModel(MicroSeismic microSeismic,
			IScalingService scalingService, IDisplayService displayService, IProjectService projectService,
			IUnitSystemService unitSystemService,
			DefaultVisibilitySettings visiblity, IColorSetService colorSetService, IUnityThreadHelperService threadHelper, IControl3DService control3DService, ICommandBusWithSync commandBusWithSync)
			: base(microSeismic, scalingService, displayService, projectService, unitSystemService, visiblity, colorSetService, threadHelper, control3DService, commandBusWithSync)
		{
		}
	}
}
