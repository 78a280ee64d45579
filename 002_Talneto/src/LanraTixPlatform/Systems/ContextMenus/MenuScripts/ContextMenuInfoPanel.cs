/*
 * An info panel that lists name and value rows and starts hidden with zero alpha. TogglePanel
 * plays the open or close animation taken from AnimationSettings, replacing any animation still
 * running. SetInformation rebuilds the rows from a list of information items, formatting unit
 * values through the unit system service.
 */
using System.Collections.Generic;
using Talneto.LanraTixPlatform.UIAssets.Scripts;
using Talneto.LanraTix.Geology.Unity.Application;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ContextMenus.MenuScripts
{
	public class ContextMenuInfoPanel : MonoBehaviour
	{
		[SerializeField] private Transform m_textParent;
		[SerializeField] private TextWithColon m_textPrefab;
		[SerializeField] private CanvasGroup m_panelCanvasGroup;

		private IUnitSystemService m_unitSystemService;
		private AnimationSettings m_animationSettings;
		private Sequence m_sequence;

		[Inject]
		private void Construct(IUnitSystemService unitSystemService,
			AnimationSettings animationSettings)
		{
			m_unitSystemService = unitSystemService;
			m_animationSettings = animationSettings;
		}
		private void Awake()
		{
			m_panelCanvasGroup.alpha = 0;
			gameObject.SetActive(false);
		}

		public void TogglePanel(bool toggle)
		{
			// The previous sequence is killed so an open and a close never run at once.
			m_sequence?.Kill();
			m_sequence = toggle
				? m_animationSettings.OpenPanelAnimation(m_panelCanvasGroup.transform, m_panelCanvasGroup, setToClosedFirst: false)
				: m_animationSettings.ClosePanelAnimation(m_panelCanvasGroup.transform, m_panelCanvasGroup);
		}
		public void SetInformation(List<IInformationItem> informationItems)
		{
			// The old rows are cleared first, so repeated calls replace the list rather than
			// adding to it.
			m_textParent.DestroyChildren();
			foreach (var informationItem in informationItems)
			{
				var textWithValue = Instantiate(m_textPrefab, m_textParent);
				var text = informationItem.GetValue();
				// A unit value is formatted for the current unit system instead of using its raw
				// GetValue string.
				if (informationItem is IInformationItemUnitValue unitItem)
					text = unitItem.GetDisplayString(m_unitSystemService);
				// The postfix is joined with a space, so a value "5" with the postfix "%" shows as
				// "5 %".
				if (!string.IsNullOrEmpty(informationItem.PostFix))
					text += " " + informationItem.PostFix;
				textWithValue.SetText(informationItem.Name, text);
			}
		}
	}
}
