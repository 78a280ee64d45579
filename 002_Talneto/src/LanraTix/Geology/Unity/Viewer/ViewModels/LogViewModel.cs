using System;
using Talneto.LanraTix.Geology.Core;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Viewer.ViewModels
{
	/// <summary>
	/// Display settings for one log; its log set view model usually sets them for all its logs.
	/// Cone and rotation changes ask the connection to rebuild the cone.
	/// </summary>
	[Serializable]
	public class LogViewModel : ItemViewModel<Log>, IColorSetViewModel, IColorSetRangeViewModel, IColorSetDisplayProvider
	{
		private bool m_cone3d = true;
		private float m_logRotation;
		private string m_colorSet;
		private bool m_invertRange;
		private Vector2 m_displayRange;

		public LogViewModel(Log log, IScalingService scalingService, IDisplayService displayService,
			IProjectService projectService, IUnitSystemService unitSystemService, DefaultVisibilitySettings visiblity,
			IColorSetService colorSetService, IUnityThreadHelperService threadHelper, ICommandBusWithSync commandBusWithSync)
			: base(log, scalingService, displayService, projectService, unitSystemService, visiblity, colorSetService, threadHelper, commandBusWithSync)
		{
		}

		protected override Visibility DefaultVisibility => m_visibility.Log;

		public Texture2D Texture { get; set; }

		public WellBore WellBore => Item.WellBore;

		public string ColorSet { get => m_colorSet; set => Set(ref m_colorSet, value); }
		public bool InvertRange { get => m_invertRange; set => Set(ref m_invertRange, value); }
		public Vector2 DisplayRange { get => m_displayRange; set => Set(ref m_displayRange, value); }

		public bool Cone3D
		{
			get => m_cone3d;
			set { if (Set(ref m_cone3d, value)) UpdateCone(); }
		}

		public float LogRotation
		{
			get => m_logRotation;
			set { if (Set(ref m_logRotation, value)) UpdateCone(); }
		}

		public LogSetViewModel LogSetViewModel => GetLogSetViewModel();

		public LogSetViewModelConnection LogSetViewModelConnection =>
			GetLogSetViewModel() is { } logSet && logSet.TryGetViewModelConnection<LogSetViewModelConnection>(out var connection) ? connection : null;

		/// <summary>
		/// Null when the log has no set or the set has no view model yet.
		/// </summary>
		public LogSetViewModel GetLogSetViewModel() => Item.LogSet == null ? null : Utils.GetLogSetViewModel(this);

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();
			Cone3D = true;
			LogRotation = 0f;
			var template = Item.PropertyTemplate;
			ColorSet = string.IsNullOrEmpty(Item.CustomColorsetName) ? template?.ColorSetName : Item.CustomColorsetName;
			InvertRange = false;
			DisplayRange = Item.LogSet != null ? new Vector2(Item.LogSet.DisplayMin, Item.LogSet.DisplayMax) : new Vector2(Item.DisplayMin, Item.DisplayMax);
		}

		/// <summary>
		/// Raises a change named after this method so the connection rebuilds the cone.
		/// </summary>
		public void UpdateCone()
		{
			OnPropertyChanged(nameof(UpdateCone));
		}

		public void UpdateConeCollider()
		{
			OnPropertyChanged(nameof(UpdateConeCollider));
		}

		/// <summary>
		/// The display range as a window of the set's (or log's) DisplayMin..DisplayMax, linear or
		/// log10 after the template's scale type.
		/// </summary>
		public PropertyRange GetSelectedPropertyRange()
		{
			float min = Item.LogSet?.DisplayMin ?? Item.DisplayMin;
			float max = Item.LogSet?.DisplayMax ?? Item.DisplayMax;
			bool logarithmic = Item.PropertyTemplate?.ScaleType == PropertyScaleType.Logarithmic;
			return new PropertyRange
			{
				NormalizedRange = new Vector2(RangeCalculation.Labda(DisplayRange.x, min, max, logarithmic), RangeCalculation.Labda(DisplayRange.y, min, max, logarithmic)),
				AbsoluteRange = new Vector2(min, max),
				IsInverted = InvertRange,
				IsLogarithmic = logarithmic
			};
		}
	}
}
