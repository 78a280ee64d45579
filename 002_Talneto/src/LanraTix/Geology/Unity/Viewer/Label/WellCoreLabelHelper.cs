/*
 * Shows a core interval's header and a measured-depth subheader formatted in the current unit
 * system. Initialize stores the start and end depths, subscribes to unit system changes and
 * renders once at once, so the subheader follows every later unit switch. OnDestroy unsubscribes
 * from the service that Initialize stored.
 */
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using System;
using TMPro;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Viewer.Label
{
	public class WellCoreLabelHelper : MonoBehaviour
	{
		public TMP_Text HeaderText;
		public TMP_Text SubHeaderText;
		public WellCoreLabelInfoHelper LabelInfo;
		public Transform PopUpSpawnLocation;
		public string Key { get; set; }
		public bool IsGrouped { get; set; }

		private IUnitSystemService m_unitSystemService;
		private float m_startMD;
		private float m_endMD;

		private void OnDestroy()
		{
			m_unitSystemService.UnitSystemChanged -= OnUnitySystemChanged;
		}

		private void OnGroupingDone(object sender, EventArgs e)
		{
			// Unity's destroyed objects compare equal to null, so the handler stops when this
			// component is already gone.
			if (this == null)
			{
				return;
			}

			// The info child is shown only for a label that is not grouped and whose own object is
			// active.
			if (!IsGrouped && gameObject.activeSelf)
				LabelInfo.gameObject.SetActive(true);
		}

		public void ToggleSelected(bool isToggled)
		{
			LabelInfo.SetToggle(isToggled);
		}

		public void Initialize(IUnitSystemService unitSystemService, float startMD, float endMD)
		{
			m_unitSystemService = unitSystemService;
			m_startMD = startMD;
			m_endMD = endMD;
			m_unitSystemService.UnitSystemChanged += OnUnitySystemChanged;
			// The handler reads neither the sender nor the args, so null is passed for both to
			// render the stored depths once.
			OnUnitySystemChanged(null, null);
		}

		private void OnUnitySystemChanged(object sender, UnitSystemEventArgs e)
		{
			// For example, a start of 1200 and an end of 1250 give an interval of 50. The
			// subheader then shows all three values in the current display units.
			var interval = m_endMD - m_startMD;

			var startDisplayText = m_unitSystemService.ToDisplayString(m_startMD, JewelPropertyTemplate.Depth.Name);
			var endDisplayText = m_unitSystemService.ToDisplayString(m_endMD, JewelPropertyTemplate.Depth.Name);
			var intervalDisplayText = m_unitSystemService.ToDisplayString(interval, JewelPropertyTemplate.Depth.Name);
			SubHeaderText.text = $"MD = {startDisplayText} - {endDisplayText} [{intervalDisplayText}]";
		}
	}
}
