/*
 * Gives a Seismic item a slice view model. Every constructor argument goes unchanged to
 * ItemViewModel, and the class adds no state or behaviour beyond choosing which default visibility
 * applies.
 */
using System;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;

namespace Talneto.LanraTix.Geology.Unity.Viewer.ViewModels
{
	/// <summary>
	/// One slice of a seismic volume; whether it shows is decided by the seismic view model.
	/// </summary>
	[Serializable]
	public class SeismicSliceViewModel : ItemViewModel<Seismic>
	{
		public SeismicSliceViewModel(Seismic seismic, IScalingService scalingService, IDisplayService displayService,
			IProjectService projectService, IUnitSystemService unitSystemService, DefaultVisibilitySettings visiblity,
			IColorSetService colorSetService, IUnityThreadHelperService threadHelper, ICommandBusWithSync commandBusWithSync)
			: base(seismic, scalingService, displayService, projectService, unitSystemService, visiblity, colorSetService, threadHelper, commandBusWithSync)
		{
		}

		/// <summary>
		/// Takes the SeismicSlice entry of the visibility settings held in the base field
		/// m_visibility.
		/// </summary>
		protected override Visibility DefaultVisibility => m_visibility.SeismicSlice;
	}
}
