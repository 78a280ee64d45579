/*
 * Deactivates its GameObject in Awake when the application type from the settings service matches
 * a disable flag set on this component.
 */
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
namespace Talneto.LanraTix.Platform.Unity.Utils
{
	public class DisableOnPlatform : MonoBehaviour
	{
		public bool DisableOnAR;
		public bool DisableOnOculus;
		public bool DisableOnHololens;

		private  ApplicationType m_appType;

		private void Awake()
		{
			m_appType = ServiceContainer.Instance.GetService<ISettingsService>().GetApplicationType();
			if (m_appType == ApplicationType.ARFOUNDATION && DisableOnAR)
			{
				this.gameObject.SetActive(false);
			}

			// DisableOnOculus covers Oculus, PCVR and PCIGLOO alike.
			if (m_appType == ApplicationType.OCULUS || m_appType == ApplicationType.PCVR || m_appType == ApplicationType.PCIGLOO)
			{
				if (DisableOnOculus)
				{
					this.gameObject.SetActive(false);
				}
			}

			if (m_appType == ApplicationType.HOLOLENS)
			{
				if (DisableOnHololens)
				{
					this.gameObject.SetActive(false);
				}
			}
		}
	}
}
