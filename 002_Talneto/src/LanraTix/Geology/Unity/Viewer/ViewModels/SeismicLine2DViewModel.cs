using System;
using System.Linq;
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
	/// A 2D seismic line shown through its selected property, whose changes arrive under the
	/// property's own names.
	/// </summary>
	[Serializable]
	public class SeismicLine2DViewModel : PropertyItemViewModel<SeismicLine2D>
	{
		private bool m_smooth = true;

		public SeismicLine2DViewModel(SeismicLine2D seismicLine, IScalingService scalingService, IDisplayService displayService,
			IProjectService projectService, IUnitSystemService unitSystemService, DefaultVisibilitySettings visiblity,
			IColorSetService colorSetService, IUnityThreadHelperService threadHelper, ICommandBusWithSync commandBusWithSync)
			: base(seismicLine, scalingService, displayService, projectService, unitSystemService, visiblity, colorSetService, threadHelper, commandBusWithSync)
		{
		}

		protected override Visibility DefaultVisibility => m_visibility.SeismicLine2D;

		public bool Smooth { get => m_smooth; set => Set(ref m_smooth, value); }

		/// <summary>
		/// Raises a change named after this method so the connection reapplies the range.
		/// </summary>
		public void UpdateSeismic()
		{
			OnPropertyChanged(nameof(UpdateSeismic));
		}

		protected override void Reconcile()
		{
			base.Reconcile();
			if (Properties.Any()) SetSelectedProperty(Properties[0].Name);
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();
			Smooth = true;
		}
	}
}
