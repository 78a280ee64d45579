/*
 * Animates a label between a collapsed state, with zero local position and scale, and the target
 * position and scale given by GroupLabel, redrawing a line from the DefaultPos anchor while it
 * moves. GroupLabel should come before ActivateLabel, since until then the target fields hold zero
 * vectors. A toggle click asks the popup service for a popup about Core at the spawn location.
 * ReturnLabel restores the parent, position and scale captured on first initialization and clears
 * the grouped flag.
 */
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Geology.Unity.Viewer.Label
{
	public class WellCoreLabelInfoHelper : MonoBehaviour
	{
		/// <summary>
		/// The duration of each tween in seconds, which is the unit DOTween uses.
		/// </summary>
		[SerializeField] private float m_animationTime = 0.1f;
		public GameObject DefaultPos;
		public GameObject LabelPos;
		public LineRenderer Line;
		[SerializeField] private Transform m_originalParent;
		[SerializeField] private ToggleButtonHelper m_toggle;
		[SerializeField] private Transform m_popUpSpawnLocation;
		[SerializeField] public WellCoreLabelHelper m_wellCoreLabelHelper;

		private Vector3 m_endPosition;
		private Vector3 m_endScale;
		private Sequence m_sequence;
		private IWellCorePopUpService m_popupService;
		public Talneto.LanraTix.Geology.Core.Objects.Core Core { get; set; }
		private Vector3 m_initialPosition;
		private Vector3 m_initialScale;
		/// <summary>
		/// Guarantees the initial transform is captured only once, from whichever of Awake or
		/// GroupLabel runs first, and not from a later animated state.
		/// </summary>
		private bool m_isInitialized;

		[Inject]
		private void Construct(IWellCorePopUpService wellCorePopUpService)
		{
			m_popupService = wellCorePopUpService;
		}

		private void Awake()
		{
			m_toggle.OnClick += OnButtonClick;
			Initialize();
		}

		private void Initialize()
		{
			if (!m_isInitialized)
			{
				m_initialPosition = transform.localPosition;
				m_initialScale = transform.localScale;
				m_isInitialized = true;
			}
		}

		private void OnDestroy()
		{
			m_toggle.OnClick -= OnButtonClick;
		}

		internal void ToggleLabel(bool toggle)
		{
			if (toggle)
			{
				ActivateLabel();
			}
			else
			{
				DeactivateLabel();
			}
		}

		public void ActivateLabel()
		{
			// Killing the running sequence first stops an earlier open or close tween from
			// competing with the new one.
			m_sequence?.Kill();
			gameObject.SetActive(true);
			m_sequence = DOTween.Sequence();
			// Move and scale are both inserted at time 0, so they run in parallel. The line is
			// redrawn on each update so it follows the moving label.
			m_sequence.Insert(0, transform.DOLocalMove(m_endPosition, m_animationTime))
				.Insert(0, transform.DOScale(m_endScale, m_animationTime))
				.OnUpdate(() => ToggelLineRenderer(true));
		}

		public void DeactivateLabel()
		{
			m_sequence?.Kill();
			m_sequence = DOTween.Sequence();
			// Collapsing shrinks the label back to the zero position and scale. The object stays
			// active, and only the line is hidden once the collapse completes.
			m_sequence.Insert(0, transform.DOLocalMove(Vector3.zero, m_animationTime))
				.Insert(0, transform.DOScale(Vector3.zero, m_animationTime))
				.OnUpdate(() => ToggelLineRenderer(true))
				.OnComplete(() => ToggelLineRenderer(false));
		}
		private void ToggelLineRenderer(bool toggle)
		{
			Line.enabled = toggle;
			// The first point is the DefaultPos world position converted into this label's local
			// space. The second point is LabelPos's local position with x clamped to at least 0,
			// so an x of -0.2 becomes 0.
			Vector3[] linePoints = new Vector3[]
			{
				transform.InverseTransformPoint(DefaultPos.transform.position),
				new Vector3(Mathf.Max(LabelPos.transform.localPosition.x,0), LabelPos.transform.localPosition.y, LabelPos.transform.localPosition.z)
			};
			Line.SetPositions(linePoints);
		}
		public void ReturnLabel()
		{
			// Passing false keeps the local values, which are then reset to the captured initial
			// ones below.
			transform.SetParent(m_originalParent, false);
			gameObject.SetActive(false);
			Line.enabled = false;
			m_wellCoreLabelHelper.IsGrouped = false;
			transform.localPosition = m_initialPosition;
			transform.localScale = m_initialScale;
		}

		public void GroupLabel(Vector3 finalPosition, Vector3 finalScale)
		{
			Initialize();
			// The label is collapsed to zero so that the next ActivateLabel grows it from nothing
			// to the stored target.
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.zero;
			m_endPosition = finalPosition;
			m_endScale = finalScale;
		}

		public void OnButtonClick()
		{
			m_popupService.CreatePopUp(m_popUpSpawnLocation.position, Core);
		}
		public void SetToggle(bool isToggled)
		{
			m_toggle.SetToggle(isToggled);
		}
	}
}
