/*
 * Abstract base holding the displayed state of an object: name, visibility, colour, location,
 * scale, rotation and information. Every property setter goes through Set, which raises
 * PropertyChanged only when the value really differs. Subclasses override Init, ResetToDefaults
 * and GetInformationItems, which do nothing or return an empty list here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Talneto.LanraTix.Platform.Core.Objects;
using JetBrains.Annotations;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Controllers
{
	/// <summary>
	/// Base of the view models behind GameObjects: the shown state (name, visibility, colour,
	/// pose, information) with a change notification for each property that really changes.
	/// </summary>
	[Serializable]
	public abstract class GameObjectViewModel : IGameObjectViewModel
	{
		[SerializeField] private string m_name;
		/// <summary>
		/// The defaults give a fresh view model that is visible, white, at unit scale and with
		/// identity rotation.
		/// </summary>
		[SerializeField] private bool m_activeSelf = true;
		[SerializeField] private Color m_color = Color.white;
		[SerializeField] private Vector3 m_location;
		[SerializeField] private Vector3 m_scale = Vector3.one;
		[SerializeField] private Quaternion m_rotation = Quaternion.identity;
		[SerializeField] private string m_information;
		/// <summary>
		/// Lacks SerializeField, so this list is not serialized with the other state.
		/// </summary>
		private List<IInformationItem> m_informationItems = new List<IInformationItem>();

		public event PropertyChangedEventHandler PropertyChanged;

		public string Name { get => m_name; set => Set(ref m_name, value); }
		public bool ActiveSelf { get => m_activeSelf; set => Set(ref m_activeSelf, value); }
		public Color Color { get => m_color; set => Set(ref m_color, value); }
		public Vector3 Location { get => m_location; set => Set(ref m_location, value); }
		public Vector3 Scale { get => m_scale; set => Set(ref m_scale, value); }
		public Quaternion Rotation { get => m_rotation; set => Set(ref m_rotation, value); }
		public string Information { get => m_information; set => Set(ref m_information, value); }
		/// <summary>
		/// The default comparer compares list references. Adding to or removing from the list
		/// raises nothing; only assigning a different list does.
		/// </summary>
		public List<IInformationItem> InformationItems { get => m_informationItems; set => Set(ref m_informationItems, value); }

		/// <summary>
		/// Returns a new empty list each call, separate from InformationItems.
		/// </summary>
		public virtual List<IInformationItem> GetInformationItems() => new List<IInformationItem>();

		public virtual void Init()
		{
		}

		public virtual void ResetToDefaults()
		{
		}

		/// <summary>Stores the value and raises PropertyChanged, unless it is unchanged.</summary>
		protected bool Set<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
		{
			// Comparison uses EqualityComparer.Default for the value's type. Setting an equal
			// value leaves the field as it is and returns false with no event, so callers can tell
			// from the result whether anything changed.
			if (EqualityComparer<TValue>.Default.Equals(field, value)) return false;
			field = value;
			OnPropertyChanged(propertyName);
			return true;
		}

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
