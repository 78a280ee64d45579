/*
 * Holds the display settings of one LogSet and copies each change down to the view models of the
 * logs in that set. Every setter goes through the base Set. OnPropertyChanged first raises the
 * base notification, then pushes the new value to LogViewModels, which is looked up again from the
 * project view model on every change. Naming a colour set template fills ColorSet, DisplayRange
 * and InvertRange one after another, and each of those changes then spreads to the logs.
 * ResetToDefaults restores values from the LogSet item. CalculateValue and CalculateLabda use the
 * item's fixed DisplayMin..DisplayMax rather than the user's DisplayRange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Objects.Accessors;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.ViewModelAdmin;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Viewer.ViewModels
{
	/// <summary>
	/// Display settings for a log set; changes are pushed down to the view models of its logs. The
	/// display range is in property units within the set's DisplayMin..DisplayMax.
	/// </summary>
	[Serializable]
	public class LogSetViewModel : ItemViewModel<LogSet>, IColorSetViewModel, IColorSetRangeViewModel, IColorSetDisplayProvider, IRangeCalculationProvider
	{
		private bool m_cone3d;
		private float m_logRotation;
		private string m_colorSet;
		private string m_colorSetTemplate;
		private bool m_invertRange;
		private Vector2 m_displayRange;
		/// <summary>
		/// Used to find the admin view model of this set, whose ActiveSelf also gates whether the
		/// logs are active.
		/// </summary>
		private readonly IAdminViewModelRegistrationService m_adminViewModelRegistrationService;

		public LogSetViewModel(LogSet logSet, IScalingService scalingService, IDisplayService displayService,
			IProjectService projectService, IUnitSystemService unitSystemService, DefaultVisibilitySettings visiblity,
			IColorSetService colorSetService, IUnityThreadHelperService threadHelper, IAdminViewModelRegistrationService adminService, ICommandBusWithSync commandBusWithSync)
			: base(logSet, scalingService, displayService, projectService, unitSystemService, visiblity, colorSetService, threadHelper, commandBusWithSync)
		{
			m_adminViewModelRegistrationService = adminService;
		}

		protected override Visibility DefaultVisibility => m_visibility.LogSet;

		public bool Cone3D { get => m_cone3d; set => Set(ref m_cone3d, value); }
		public float LogRotation { get => m_logRotation; set => Set(ref m_logRotation, value); }
		public string ColorSet { get => m_colorSet; set => Set(ref m_colorSet, value); }
		public bool InvertRange { get => m_invertRange; set => Set(ref m_invertRange, value); }
		public Vector2 DisplayRange { get => m_displayRange; set => Set(ref m_displayRange, value); }

		/// <summary>
		/// Naming a registered colour set template applies its colour set, range and inversion.
		/// </summary>
		public string ColorSetTemplate
		{
			get => m_colorSetTemplate;
			set
			{
				// Stops here when Set reports no change, or when the name is cleared.
				// ResetToDefaults clears it with an empty string, so clearing keeps the current
				// colour set and range.
				if (!Set(ref m_colorSetTemplate, value) || string.IsNullOrEmpty(value)) return;
				var template = m_colorSetService.FindColorSetTemplate(value);
				// An unknown name is still stored as ColorSetTemplate, but no other setting
				// changes.
				if (template == null) return;
				ColorSet = template.ColorSetName;
				// The template's limits are converted to float. Each of these three setters then
				// reaches OnPropertyChanged and copies its value to every log.
				DisplayRange = new Vector2((float)template.DisplayMin, (float)template.DisplayMax);
				InvertRange = template.Inverted;
			}
		}

		/// <summary>
		/// Empty before a project is loaded.
		/// </summary>
		public IEnumerable<LogViewModel> LogViewModels =>
			m_projectService?.ProjectViewModel == null
				? Enumerable.Empty<LogViewModel>()
				: m_projectService.ProjectViewModel.ItemViewModels.OfType<LogViewModel>().Where(x => x.Item.LogSet == Item).ToArray();

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			// The case names match the setters' names because Set passes them in through
			// CallerMemberName.
			switch (propertyName)
			{
				case nameof(ActiveSelf):
					var admin = m_adminViewModelRegistrationService.Get(this);
					// A log is active when both the set and its admin view model are active, or
					// when there is no admin view model. Example: set active and admin inactive
					// gives false.
					foreach (var log in LogViewModels) log.ActiveSelf = ActiveSelf && (admin == null || admin.ActiveSelf);
					break;
				case nameof(Opacity):
					foreach (var log in LogViewModels) log.Opacity = Opacity;
					break;
				case nameof(Transparent):
					foreach (var log in LogViewModels) log.Transparent = Transparent;
					break;
				case nameof(Cone3D):
					foreach (var log in LogViewModels) log.Cone3D = Cone3D;
					break;
				case nameof(LogRotation):
					foreach (var log in LogViewModels) log.LogRotation = LogRotation;
					break;
				case nameof(ColorSet):
					foreach (var log in LogViewModels) log.ColorSet = ColorSet;
					break;
				case nameof(DisplayRange):
				// Both cases push the range and the inversion together, so a log never ends up
				// with one updated and the other stale.
				case nameof(InvertRange):
					foreach (var log in LogViewModels)
					{
						log.DisplayRange = DisplayRange;
						log.InvertRange = InvertRange;
					}
					break;
			}
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();
			Cone3D = true;
			LogRotation = 0f;
			// Cleared before ColorSet is assigned. Because the value is empty, the template setter
			// returns early and does not overwrite the colour set chosen on the next line.
			ColorSetTemplate = string.Empty;
			// A custom colour set name wins over the template's. If CustomColorsetName is null or
			// "", the PropertyTemplate's ColorSetName is used.
			ColorSet = string.IsNullOrEmpty(Item.CustomColorsetName) ? Item.PropertyTemplate.ColorSetName : Item.CustomColorsetName;
			InvertRange = false;
			DisplayRange = new Vector2(Item.DisplayMin, Item.DisplayMax);
		}

		/// <summary>
		/// A property standing for the whole set: its range is the set's display range, its
		/// discreteness and classes those of the first log.
		/// </summary>
		public IProperty GetActiveProperty()
		{
			// An empty set has no first log, which gives IsDiscrete false and Classes null.
			var log = Item.Logs.FirstOrDefault();
			// Each call makes a fresh ItemId, so two calls never return the same property. The
			// accessor is given no values, only statistics spanning DisplayMin..DisplayMax.
			return new Property(ItemId.NewItemId(), new ValuesPropertyAccessor(null, new Property.Statistics(Item.DisplayMin, Item.DisplayMax)), Item.PropertyTemplate)
			{
				IsDiscrete = log?.IsDiscrete ?? false,
				Classes = log?.Classes
			};
		}

		/// <summary>
		/// May return null, as the null check in OnPropertyChanged allows.
		/// </summary>
		public IAdminViewModel GetAdminViewModel() => m_adminViewModelRegistrationService.Get(this);

		private bool IsLogarithmic => Item.PropertyTemplate.ScaleType == PropertyScaleType.Logarithmic;

		/// <summary>
		/// Both mappings pass RangeCalculation the set's DisplayMin and DisplayMax and whether the
		/// template's scale is logarithmic.
		/// </summary>
		public float CalculateValue(float labda) => RangeCalculation.Value(labda, Item.DisplayMin, Item.DisplayMax, IsLogarithmic);

		public float CalculateLabda(float value) => RangeCalculation.Labda(value, Item.DisplayMin, Item.DisplayMax, IsLogarithmic);
	}
}
