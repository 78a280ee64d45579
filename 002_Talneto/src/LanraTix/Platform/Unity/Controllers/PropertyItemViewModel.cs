/*
 * Adds per-property display state to an item view model. It holds one property view model per item
 * property, a selected property chosen by name, and read-only pass-throughs of that selection's
 * settings. Reconcile fills Properties from the item, and Refresh later updates entries by name or
 * appends new ones. Selecting a name falls back to the first property that shares the name's part
 * before a bracket, and a failed lookup leaves the selection unchanged. The selected property's
 * PropertyChanged events are re-raised here, so bindings to the pass-through members update when
 * its settings change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using JetBrains.Annotations;
using NaughtyAttributes;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Controllers
{
	[Serializable]
	public class PropertyItemViewModel<T> : ItemViewModel<T>, IPropertyItemViewModel
		where T : ItemWithProperties
	{
		/// <summary>
		/// Assigned only through SelectedPropertyName. It holds the matched property's name, which
		/// can differ from the name that was asked for.
		/// </summary>
		[SerializeField] [ReadOnly] private string m_selectedPropertyName;
		[SerializeField] [ReadOnly] private string m_previousPropertyName;

		/// <summary>
		/// Builds a new list on every read, in collection order.
		/// </summary>
		public List<string> PropertyNames => Properties.Select(x => x.Name).ToList();

		[SerializeField] [ReadOnly]
		private IPropertyViewModel m_selectedProperty = Geology.Unity.Viewer.ViewModels.PropertyViewModel.Empty;

		public ObservableCollection<IPropertyViewModel> Properties { get; } =
			new ObservableCollection<IPropertyViewModel>();

		// The selected property's settings, under the names its changes are passed on with.
		public bool Contours => GetSelectedProperty().Contours;
		public int NrOfContourLines => GetSelectedProperty().NrOfContourLines;
		public string ColorSet => GetSelectedProperty().ColorSet;
		public Vector2 DisplayRange => GetSelectedProperty().DisplayRange;
		public bool InvertRange => GetSelectedProperty().InvertRange;
		public bool PropertyFilter => GetSelectedProperty().PropertyFilter;
		public Vector2 FilterRange => GetSelectedProperty().FilterRange;

		public PropertyItemViewModel([NotNull] T item,
			[NotNull] IScalingService scalingService,
			[NotNull] IDisplayService displayService,
			[NotNull] IProjectService projectService,
			[NotNull] IUnitSystemService unitSystemService,
			[NotNull] DefaultVisibilitySettings visiblity,
			[NotNull] IColorSetService colorSetService,
			[NotNull] IUnityThreadHelperService threadHelper,
			[NotNull] ICommandBusWithSync commandBusWithSync)
			: base(item, scalingService, displayService, projectService, unitSystemService, visiblity, colorSetService, threadHelper, commandBusWithSync)
		{
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			foreach (var propertyViewModel in Properties)
			{
				propertyViewModel.ResetToDefaults();
			}
		}

		public override List<IInformationItem> GetInformationItems()
		{
			var informationItems = base.GetInformationItems();
			// Empty, or a property view model without a Property, adds no extra items.
			informationItems.AddRange(
				GetSelectedProperty()?.Property?.GetInformation() ?? Enumerable.Empty<IInformationItem>());
			return informationItems;
		}

		public void SetSelectedProperty([NotNull] string propertyName)
		{
			SelectedPropertyName = propertyName;
			// Rebuilt after the name change so the list follows the new selection. If the name
			// matched nothing, the list is rebuilt for the unchanged selection.
			InformationItems = GetInformationItems();
		}

		[NotNull]
		public IPropertyViewModel GetSelectedProperty()
		{
			// The getter turns a null name into "None", so with no selection this check passes.
			// The lookup below then falls back to Empty unless a property is actually named
			// "None".
			if (string.IsNullOrEmpty(SelectedPropertyName))
			{
				return Geology.Unity.Viewer.ViewModels.PropertyViewModel.Empty;
			}

			return Properties.FirstOrDefault(x => x.Name == SelectedPropertyName)
			       ?? Geology.Unity.Viewer.ViewModels.PropertyViewModel.Empty;
		}

		[NotNull]
		public PropertyRange GetSelectedPropertyRange()
		{
			var selectedProperty = GetSelectedProperty();
			// The display range is mapped to 0..1 within the property's display bounds. Linear
			// example: bounds 0 to 100 and range (20, 60) give (0.2, 0.6).
			var isLogarithmic =
				selectedProperty.Property.PropertyTemplate.ScaleType == PropertyScaleType.Logarithmic;
			var range = selectedProperty.Property.DisplayMax - selectedProperty.Property.DisplayMin;

			var normalizedMin = (selectedProperty.DisplayRange.x - selectedProperty.Property.DisplayMin) / range;
			var normalizedMax = (selectedProperty.DisplayRange.y - selectedProperty.Property.DisplayMin) / range;
			
			// A logarithmic scale replaces the linear result with log-axis positions: bounds 1 to
			// 1000 and range (10, 100) give (1/3, 2/3). Math.Log gives NaN for negatives and
			// negative infinity for zero, so bounds and range must be positive.
			if (isLogarithmic)
			{
				var logMin = Math.Log(selectedProperty.Property.DisplayMin);
				var logMax = Math.Log(selectedProperty.Property.DisplayMax);

				var logValueMin = Math.Log(selectedProperty.DisplayRange.x);
				var logValueMax = Math.Log(selectedProperty.DisplayRange.y);

				normalizedMin = (float)((logValueMin - logMin) / (logMax - logMin));
				normalizedMax = (float)((logValueMax - logMin) / (logMax - logMin));
			}

			return new PropertyRange
			{
				NormalizedRange = new Vector2(normalizedMin, normalizedMax),
				AbsoluteRange = new Vector2(selectedProperty.Property.DisplayMin, selectedProperty.Property.DisplayMax),
				IsInverted = selectedProperty.InvertRange,
				IsLogarithmic = isLogarithmic
			};
		}
		
		private IPropertyViewModel SelectedProperty
		{
			get => m_selectedProperty;
			set
			{
				// Re-selecting the same instance changes nothing and raises nothing.
				if (value == m_selectedProperty)
				{
					return;
				}

				// The handler moves from the old selection to the new one, so only the current
				// property's changes are relayed.
				if (m_selectedProperty != null)
				{
					m_selectedProperty.PropertyChanged -= SelectedPropertyExOnPropertyChanged;
				}

				m_selectedProperty = value;

				if (m_selectedProperty != null)
				{
					m_selectedProperty.PropertyChanged += SelectedPropertyExOnPropertyChanged;
				}

				OnPropertyChanged();
			}
		}

		private void SelectedPropertyExOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Re-raises the inner change on this view model under the same property name.
			OnPropertyChanged(e.PropertyName);
		}

		public string SelectedPropertyName
		{
			get => m_selectedPropertyName ?? "None";
			set
			{
				// Compares against the stored field, not the getter, so setting "None" while
				// nothing is selected still runs the lookup.
				if (Equals(value, m_selectedPropertyName))
				{
					return;
				}

				var prop = Properties.FirstOrDefault(x => x.Name == value);
				if (prop == null)
				{
					// With no exact and no bracketed match, the set is ignored silently. Name,
					// previous name and selection stay as they were.
					if (!TryGetFirstTimestepProperty(out var firstTimestepProperty, value))
					{
						return;
					}

					prop = firstTimestepProperty;
				}

				// The previous name is updated only on a successful change.
				m_previousPropertyName = m_selectedPropertyName;
				m_selectedPropertyName = prop.Name;
				SelectedProperty = prop;
				OnPropertyChanged();
			}
		}

		private bool TryGetFirstTimestepProperty(out IPropertyViewModel firstTimestepProperty, string propertyName)
		{
			// Strips a bracket suffix other than "[U]": "Porosity[3]" becomes "Porosity", and the
			// first property whose name contains "Porosity[" is chosen, such as "Porosity[0]".
			// "Temp[U]" keeps its full name and searches for "Temp[U][". Contains also matches
			// text in the middle of a name.
			if (propertyName.Replace("[U]", string.Empty).Contains("["))
			{
				propertyName = propertyName.Split('[')[0];
			}

			firstTimestepProperty = Properties.FirstOrDefault(x => x.Name.Contains(propertyName + "["));
			return firstTimestepProperty != null;
		}

		public string PreviousProperty => m_previousPropertyName;

		public override void Refresh()
		{
			base.Refresh();

			// try to update any existing Properties in the ViewModel
			foreach (var property in Item.Properties)
			{
				// Matching is by name. When several view models share a name, only the first is
				// updated, and view models whose property has left the item are kept.
				var existingPropertiesWithMatchingNames = Properties.Where(x => x.Name == property.Name).ToArray();
				var matchingNameProperty = existingPropertiesWithMatchingNames.FirstOrDefault();;
				if (matchingNameProperty == null)
				{
					// create new one
					var propertyViewModel = new Geology.Unity.Viewer.ViewModels.PropertyViewModel(property, m_unitSystemService, m_colorSetService);
					// A view model for a newly added item property is appended at the end.
					Properties.Add(propertyViewModel);
					continue;
				}
				
				((Geology.Unity.Viewer.ViewModels.PropertyViewModel)matchingNameProperty).SetProperty(property);
			}
		}
		
		protected override void Reconcile()
		{
			base.Reconcile();

			// Appends one view model per item property, in the item's order, without clearing
			// Properties first.
			foreach (var property in Item.Properties)
			{
				var propertyViewModel = new Geology.Unity.Viewer.ViewModels.PropertyViewModel(property, m_unitSystemService,
																							  m_colorSetService);
				Properties.Add(propertyViewModel);
			}
		}

		public void OnFilterUpdated()
		{
			if (m_selectedProperty == null)
			{
				return;
			}

			// Notifies only when filtering is on for the selected property.
			if (m_selectedProperty.PropertyFilter)
			{
				OnPropertyChanged();
			}
		}
	}
}
