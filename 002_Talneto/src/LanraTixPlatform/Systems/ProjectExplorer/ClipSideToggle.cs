/*
 * Mirrors the clipping tool's side on a toggle button: a click asks the service for the opposite
 * of the shown state, and the service's ClippingSideChanged event updates the toggle.
 */
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.UIAssets.Scripts;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer {
	public class ClipSideToggle : ToggleButtonBase {
		private IClippingToolService m_clippingToolService;

		[Inject]
		void Construct(IClippingToolService clippingToolService) {
			m_clippingToolService = clippingToolService;
		}

		protected override void Awake() {
			base.Awake();
			m_clippingToolService.ClippingSideChanged += OnClippingSideChanged;
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			m_clippingToolService.ClippingSideChanged -= OnClippingSideChanged;
		}

		private void OnClippingSideChanged(bool outside) {
			m_toggleButtonHelper.SetToggle(outside);
		}

		protected override void OnButtonClick() {
			// The toggle is not set here; it changes only when the service raises
			// ClippingSideChanged.
			m_clippingToolService.SetAndSyncClippingSide(!m_toggleButtonHelper.IsToggledOn);
		}
	}
}
