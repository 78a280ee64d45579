using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
	/// <summary>
	/// Tracks whether this element lies within the visible area of a parent scroll rect.
	/// If there is no scroll rect the element counts as inside it.
	/// </summary>
	public class CanvasMonobehaviousMessages : MonoBehaviourMessages
	{
		[SerializeField] private RectTransform m_parent;

		private bool m_isInScrollRect;

		public bool IsInScrollRect
		{
			get { return m_isInScrollRect; }
			private set
			{
				// Setting the same value again raises no event, so listeners only hear real
				// changes.
				if (m_isInScrollRect == value)
				{
					return;
				}

				m_isInScrollRect = value;
				IsInScrollRectChanged?.Invoke(m_isInScrollRect);
			}
		}

		public System.Action<bool> IsInScrollRectChanged;

		private RectTransform m_scrollRectTransform;

		/// <summary>
		/// If no parent is assigned, the element's own RectTransform is tested; the scroll rect is
		/// looked up once, so re-parenting later is not picked up.
		/// </summary>
		private void Awake()
		{
			if (m_parent == null)
			{
				m_parent = GetComponent<RectTransform>();
			}

			ScrollRect scrollRect = GetComponentInParent<ScrollRect>();
			if (scrollRect != null)
			{
				m_scrollRectTransform = scrollRect.GetComponent<RectTransform>();
			}
		}

		private void Update()
		{
			// scroll rect exists
			if (m_scrollRectTransform != null)
			{
				Vector3 relativePosition = m_scrollRectTransform.InverseTransformPoint(m_parent.position);
				// Only the vertical axis is checked: inside means within half the scroll rect's
				// height above or below its pivot, assuming a centred pivot.
				IsInScrollRect = relativePosition.y <= m_scrollRectTransform.rect.height / 2.0f && relativePosition.y >= -m_scrollRectTransform.rect.height / 2.0f;
			}
			else
			{
				// if there is no scroll rect anymore
				if (!IsInScrollRect)
				{
					// Without a scroll rect the element is always treated as visible.
					IsInScrollRect = true;
				}
			}
		}
	}
}
