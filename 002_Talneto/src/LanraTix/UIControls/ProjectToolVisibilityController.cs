/*
 * Shows the configured tools when a project loads and hides them when the menus service raises its
 * deactivate event. Awake resolves both services, registers as a project load handler and
 * subscribes to deactivation. OnDestroy undoes both steps.
 */
using System.Linq;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.UIControls
{
	public class ProjectToolVisibilityController : MonoBehaviour, IProjectLoadHandler
	{
		[SerializeField] private GameObject[] m_tools;
		private IMenusActiveService m_menusActiveService;
		private IProjectLoadAndCloseEventsService m_projectLoadAndCloseService;
		public int ProjectLoadCallbackIndex => 0;

		public void Awake()
		{
			m_menusActiveService = ServiceContainer.Instance.GetService<IMenusActiveService>();
			m_projectLoadAndCloseService = ServiceContainer.Instance.GetService<IProjectLoadAndCloseEventsService>();
			m_projectLoadAndCloseService.Register(this);
			m_menusActiveService.OnDeactivate += m_menusActiveService_OnDeactivate;
		}

		private void m_menusActiveService_OnDeactivate()
		{
			SetActiveOrDeactive(false);
		}

		private void SetActiveOrDeactive(bool isActive)
		{
			// Only tools whose active state differs from the requested one are changed, so a load
			// turns hidden tools back on and a deactivate hides the visible ones.
			foreach (var tool in m_tools.Where(tool => tool.gameObject.activeSelf != isActive))
			{
				tool.gameObject.SetActive(isActive);
			}
		}

		public void OnDestroy()
		{
			// The checks skip unsubscribing from any service that was never resolved.
			if (m_menusActiveService != null)
				m_menusActiveService.OnDeactivate -= m_menusActiveService_OnDeactivate;
			if (m_projectLoadAndCloseService != null)
				m_projectLoadAndCloseService.UnRegister(this);
		}

		public void OnProjectLoad()
		{
			SetActiveOrDeactive(true);
		}
	}
}
