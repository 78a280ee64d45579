/*
 * Shared behaviour for tools whose UI is a separate tool object. Showing and hiding always go
 * through the tool service, which raises ToolChanged, and each tool switches its object only when
 * the event names its exact runtime type. Awake subscribes to events and registers with the
 * project load and close service, and OnDestroy undoes this, so overrides must call the base
 * methods. When a project closes, an open tool is toggled off through the service.
 */
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.Tools {
	/// <summary>
	/// Base class for Project Explorer tools
	/// </summary>
	public class ToolBase : MonoBehaviour, IProjectCloseHandler, IProjectHandler {
		/// <summary>
		/// Index reported to the project close events service; every tool returns zero.
		/// </summary>
		public int ProjectCloseCallbackIndex => 0;

		public GameObject ToolObject => m_toolObject;

		[SerializeField] protected GameObject m_toolObject;
		[SerializeField] protected Button m_closeButton;

		protected IUnitSystemService m_unitSystemService;

		private IToolService m_toolService;
		private IProjectLoadAndCloseEventsService m_projectLoadAndCloseEventsService;

		[Inject]
		void Construct(IUnitSystemService unitSystemService, IToolService toolService, IProjectLoadAndCloseEventsService projectLoadAndCloseEventsService) {
			m_unitSystemService = unitSystemService;

			m_toolService = toolService;
			m_projectLoadAndCloseEventsService = projectLoadAndCloseEventsService;
		}

		protected virtual void Awake() {
			m_unitSystemService.UnitSystemChanged += OnUnitSystemChanged;
			m_toolService.ToolChanged += OnToolChanged;
			m_projectLoadAndCloseEventsService.Register(this);

			if (m_closeButton != null) m_closeButton.onClick.AddListener(ToggleTool);
		}

		protected virtual void OnDestroy() {
			m_unitSystemService.UnitSystemChanged -= OnUnitSystemChanged;
			m_toolService.ToolChanged -= OnToolChanged;
			m_projectLoadAndCloseEventsService.UnRegister(this);

			if (m_closeButton != null) m_closeButton.onClick.RemoveListener(ToggleTool);
		}

		protected void ToggleTool() {
			m_toolService.ToggleTool(this, !m_toolObject.activeSelf);
		}

		protected virtual void OnUnitSystemChanged(object sender, UnitSystemEventArgs e) { }

		private void OnToolChanged(object sender, ToolEventArgs e) {
			// A subclass of the targeted type does not match, because GetType returns the concrete
			// type.
			if (GetType() == e.ToolToActivate) {
				m_toolObject.SetActive(e.State);
			}
		}

		public virtual void OnProjectClose() {
			if (m_toolObject.activeSelf) m_toolService.ToggleTool(this, false);
		}
	}
}
