/*
 * A surface view model for an anti-collision plane. It passes every dependency unchanged to
 * SurfaceViewModel and differs only in two ways: it takes its default visibility from the
 * anti-collision plane entry of the visibility settings, and it selects the "Distance" property
 * when reset. It declares itself a context menu target and a probe target.
 */
using Talneto.LanraTix.Platform.Unity.ViewModelAdmin;
using Talneto.LanraTixPlatform.Systems.ContextMenus;
using Talneto.LanraTixPlatform.Systems.Probe;
using System;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Geology.Unity.Services;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;

namespace Talneto.LanraTix.Geology.Unity.Viewer.ViewModels
{
	[Serializable]
	public class AntiCollisionPlaneViewModel : SurfaceViewModel, IContextMenuTarget, IProbeTarget
	{
		protected override Visibility DefaultVisibility => m_visibility.AntiCollisionPlane;

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();
			// The base reset runs first, so this selection replaces whatever property the base
			// reset chose.
			SetSelectedProperty("Distance");
		}

		public AntiCollisionPlaneViewModel(AntiCollisionPlane antiCollisionPlane,
			IScalingService scalingService, IDisplayService displayService,
			IProjectService projectService,
			IUnitSystemService unitSystemService,
			DefaultVisibilitySettings visiblity,
			IColorSetService colorSetService,
			IUnityThreadHelperService threadHelper,
			IControl3DService control3DService,
			ICommandBusWithSync commandBusWithSync)
			: base(antiCollisionPlane, scalingService,
				displayService, projectService,
				unitSystemService, visiblity, colorSetService, threadHelper, control3DService, commandBusWithSync)
		{
		}
	}
}
