using System;
using System.Linq;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Viewer.ViewModels
{
	/// <summary>
	/// A seismic volume shown as three slices. I, J and K are sample indices along the volume's x,
	/// y and z axes, counted from the volume's start.
	/// </summary>
	[Serializable]
	public class SeismicViewModel : PropertyItemViewModel<Seismic>
	{
		private int m_i, m_j, m_k;
		private bool m_showI = true, m_showJ = true, m_showK = true;
		private bool m_smooth = true;

		public SeismicViewModel(Seismic seismic, IScalingService scalingService, IDisplayService displayService,
			IProjectService projectService, IUnitSystemService unitSystemService, DefaultVisibilitySettings visiblity,
			IColorSetService colorSetService, IUnityThreadHelperService threadHelper, ICommandBusWithSync commandBusWithSync)
			: base(seismic, scalingService, displayService, projectService, unitSystemService, visiblity, colorSetService, threadHelper, commandBusWithSync)
		{
		}

		protected override Visibility DefaultVisibility => m_visibility.Seismic;

		public int NX => Item.NX;
		public int NY => Item.NY;
		public int NZ => Item.NZ;

		public int I { get => m_i; set => Set(ref m_i, value); }
		public int J { get => m_j; set => Set(ref m_j, value); }
		public int K { get => m_k; set => Set(ref m_k, value); }
		public bool ShowI { get => m_showI; set => Set(ref m_showI, value); }
		public bool ShowJ { get => m_showJ; set => Set(ref m_showJ, value); }
		public bool ShowK { get => m_showK; set => Set(ref m_showK, value); }
		public bool Smooth { get => m_smooth; set => Set(ref m_smooth, value); }

		/// <summary>
		/// First and last sample index of an axis (0 = I, 1 = J, 2 = K).
		/// </summary>
		public int MinValue(int axis) => Item.Volume.start[axis];

		public int MaxValue(int axis) => Item.Volume.start[axis] + Item.Volume.samples[axis] - 1;

		public int ClampInBounds(int axis, int value) => Mathf.Clamp(value, MinValue(axis), MaxValue(axis));

		/// <summary>
		/// The sample indices nearest to a world position; volumeTransform is the volume object,
		/// whose local space runs from 0 to the volume size.
		/// </summary>
		public (int, int, int) PostionToIndex(Vector3 worldPosition, Transform volumeTransform)
		{
			var local = volumeTransform.InverseTransformPoint(worldPosition);
			var volume = Item.Volume;
			int Index(int axis, float position) =>
				ClampInBounds(axis, volume.start[axis] + Mathf.RoundToInt(position / volume.size[axis] * (volume.samples[axis] - 1)));
			return (Index(0, local.x), Index(1, local.y), Index(2, local.z));
		}

		protected override void Reconcile()
		{
			base.Reconcile();
			if (Properties.Any()) SetSelectedProperty(Properties[0].Name);
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();
			ShowI = true;
			ShowJ = true;
			ShowK = true;
			Smooth = true;
		}
	}
}
