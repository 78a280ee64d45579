/*
 * Keeps the display settings for one property of an item and raises PropertyChanged for each
 * setting whose value actually changes. The constructor stores the property and its name, then
 * ResetToDefaults fills every setting from the property; nothing can have subscribed yet, so those
 * first notifications reach no handler. Naming a colour set template overwrites colour set, range,
 * inversion and contouring through the ordinary setters. SetProperty swaps in a new property but
 * leaves the settings alone, and the range mappings follow the property's own DisplayMin and
 * DisplayMax.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Objects.Accessors;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Viewer.ViewModels
{
	/// <summary>
	/// Display settings of one property of an item. Ranges are in property units within the
	/// property's DisplayMin..DisplayMax; Empty, named "None", stands for no selection.
	/// </summary>
	[Serializable]
	public class PropertyViewModel : IPropertyViewModel
	{
		/// <summary>
		/// One shared instance built without services, with a 0..1 range and the Undefined
		/// template. Any setting changed on it is seen everywhere Empty is used.
		/// </summary>
		public static readonly PropertyViewModel Empty = new PropertyViewModel(
			new Property(ItemId.Empty, new ValuesPropertyAccessor(null, new Property.Statistics(0f, 1f)), JewelPropertyTemplate.Undefined) { Name = "None" }, null, null);

		private readonly IColorSetService m_colorSetService;
		private string m_name;
		private string m_description;
		private string m_colorSet;
		private string m_colorSetTemplate;
		private Vector2 m_displayRange;
		private Vector2 m_filterRange;
		private bool m_contours;
		private int m_nrOfContourLines;
		private bool m_invertRange;
		private bool m_propertyFilter;

		public event PropertyChangedEventHandler PropertyChanged;

		public PropertyViewModel(IProperty property, IUnitSystemService unitSystemService, IColorSetService colorSetService)
		{
			m_colorSetService = colorSetService;
			Property = property;
			// A null property throws here, before ResetToDefaults runs.
			m_name = property.Name;
			ResetToDefaults();
		}

		public IProperty Property { get; private set; }

		public string Name { get => m_name; set => Set(ref m_name, value); }
		public string Description { get => m_description; set => Set(ref m_description, value); }
		public string ColorSet { get => m_colorSet; set => Set(ref m_colorSet, value); }
		public Vector2 DisplayRange { get => m_displayRange; set => Set(ref m_displayRange, value); }
		public Vector2 FilterRange { get => m_filterRange; set => Set(ref m_filterRange, value); }
		public bool Contours { get => m_contours; set => Set(ref m_contours, value); }
		public int NrOfContourLines { get => m_nrOfContourLines; set => Set(ref m_nrOfContourLines, value); }
		public bool InvertRange { get => m_invertRange; set => Set(ref m_invertRange, value); }
		public bool PropertyFilter { get => m_propertyFilter; set => Set(ref m_propertyFilter, value); }

		/// <summary>
		/// Naming a registered colour set template applies its colour set, range, inversion and
		/// contouring.
		/// </summary>
		public string ColorSetTemplate
		{
			get => m_colorSetTemplate;
			set
			{
				if (!Set(ref m_colorSetTemplate, value) || string.IsNullOrEmpty(value)) return;
				// The null-conditional lets Empty, which has no colour set service, accept a
				// template name; the name is then stored and nothing else changes.
				var template = m_colorSetService?.FindColorSetTemplate(value);
				if (template == null) return;
				ColorSet = template.ColorSetName;
				DisplayRange = new Vector2((float)template.DisplayMin, (float)template.DisplayMax);
				InvertRange = template.Inverted;
				Contours = template.Contouring;
				NrOfContourLines = template.ContouringSteps;
			}
		}

		/// <summary>
		/// Takes the refreshed property of the same name; the display settings stay.
		/// </summary>
		public void SetProperty(IProperty property)
		{
			Property = property;
			OnPropertyChanged(nameof(Property));
		}

		/// <summary>
		/// Empty is compared by reference, so a different property that happens to be named "None"
		/// still counts as valid.
		/// </summary>
		public bool IsValidProperty() => this != Empty && Property != null;

		public void ResetToDefaults()
		{
			// The null-conditional allows a property with no template; ColorSet is then null.
			ColorSet = string.IsNullOrEmpty(Property.CustomColorsetName) ? Property.PropertyTemplate?.ColorSetName : Property.CustomColorsetName;
			ColorSetTemplate = string.Empty;
			DisplayRange = new Vector2(Property.DisplayMin, Property.DisplayMax);
			// The filter starts out spanning the full display range.
			FilterRange = DisplayRange;
			Contours = false;
			// Each reset starts with 10 contour lines, with contouring switched off.
			NrOfContourLines = 10;
			InvertRange = false;
			PropertyFilter = false;
		}

		/// <summary>
		/// A property without a template counts as linear.
		/// </summary>
		private bool IsLogarithmic => Property.PropertyTemplate?.ScaleType == PropertyScaleType.Logarithmic;

		public float CalculateValue(float labda) => RangeCalculation.Value(labda, Property.DisplayMin, Property.DisplayMax, IsLogarithmic);

		public float CalculateLabda(float value) => RangeCalculation.Labda(value, Property.DisplayMin, Property.DisplayMax, IsLogarithmic);

		private bool Set<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
		{
			// When the new value equals the stored one under the type's default comparer, nothing
			// is stored or raised. Example: setting NrOfContourLines to 10 when it is already 10
			// returns false.
			if (EqualityComparer<TValue>.Default.Equals(field, value)) return false;
			field = value;
			OnPropertyChanged(propertyName);
			return true;
		}

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
