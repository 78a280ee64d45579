/*
 * A toggle button wrapper that either flips its own toggle or, when SyncButton is set, sends the
 * requested state through the button service under its Name. Start builds Name, registers the
 * button with the service and subscribes to the toggle's click. SendButtonEvent applies a state
 * from outside by raising ButtonToggled and setting the visual toggle.
 */
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using System;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Geology.Unity.Viewer.Label
{
	public class SquareButtonARHololensHelper : MonoBehaviour
	{
		[SerializeField] private ToggleButtonHelper m_toggleButtonHelper;
		public bool SyncButton;
		[Tooltip("Choose a unique name for the button, works in combination with a Unique GameObject Name (only required for syncing between clients)")]
		public string UniqueName;
		[Tooltip("Choose a unique GameObject (like a parent) for the button, works in combination with a Unique Name (only required for syncing between clients)")]
		public GameObject UniqueGameObjectName;
		public string Name { get; set; }
		private IButtonService m_buttonService;
		/// <summary>
		/// Static, so it is shared by every instance. For example, two unnamed buttons under a
		/// parent "Panel" get "Panel - 0" and "Panel - 1" in the order their Start runs.
		/// </summary>
		private static int Count;
		public event Action<bool> ButtonToggled;

		[Inject]
		private void construct(IButtonService buttonService)
		{
			m_buttonService = buttonService;
		}
		private void Awake()
		{
		}

		private void Start()
		{
			if (UniqueGameObjectName != null || !string.IsNullOrEmpty(UniqueName))
			{
				// For example, a GameObject named "Core" with UniqueName "A" gives "CoreA". With
				// no GameObject set, UniqueName alone is used.
				Name = (UniqueGameObjectName == null ? UniqueName ?? "" : (UniqueGameObjectName.name + UniqueName));
			}
			else
			{
				Debug.LogWarning($"Unique ID for {name} (Button) not set, please assign a parent or a unique name to UniqueGameObjectName in inspector! Using default ID...");
				// The fallback name needs transform.parent to be set.
				Name = string.Format("{0} - {1}", transform.parent.name, Count);
				Count++;
			}

			m_buttonService.AddToButtonCollection(this);
			m_toggleButtonHelper.OnClick += OnClick;
		}

		public void RemoveFromCollection()
		{
			// Name is only set once Start has run, so a button that never started is not removed.
			if (!string.IsNullOrEmpty(Name))
			{
				m_buttonService.RemoveButtonFromCollection(this);
			}
		}
		public void SendButtonEvent(bool buttonState)
		{
			OnButtonClick(buttonState);
		}

		private void OnButtonClick(bool buttonState)
		{
			ButtonToggled?.Invoke(buttonState);
			m_toggleButtonHelper.SetToggle(buttonState);
		}

		public void OnClick()
		{
			// A synced click leaves the local toggle unchanged. It sends the inverse of the
			// current state, and the toggle only changes once SendButtonEvent is called with that
			// state.
			if (SyncButton)
			{
				m_buttonService.SendbuttonState(Name, !m_toggleButtonHelper.IsToggledOn);
			}
			else
			{
				OnButtonClick(!m_toggleButtonHelper.IsToggledOn);
			}
		}


	}
}
