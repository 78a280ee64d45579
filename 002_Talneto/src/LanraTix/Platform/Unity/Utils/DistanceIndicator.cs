/*
 * Draws a line each frame from a recorded start position to a tracked transform, and shows its
 * scaled length in a tooltip at the line's midpoint. Enable records the start position and shows
 * the tooltip. Disable hides the tooltip and collapses the line to the origin. Injected scaling
 * and unit services turn the world offset into display text.
 */
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Systems.Tooltip;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
	public class DistanceIndicator : MonoBehaviour
	{
		public LineRenderer LineRenderer;
		public Transform    TextParent;
		public Tooltip      DistanceTooltip;

		private bool      m_enabled;
		private Transform m_transform;

		private Vector3 m_startLocation;

		private IUnitSystemService m_unitSystemService;
		private IScalingService    m_scalingService;

		[Inject]
		private void Construct(IScalingService scalingService, IUnitSystemService unitSystemService)
		{
			m_scalingService  = scalingService;
			m_unitSystemService = unitSystemService;
		}

		public void Enable(Transform t)
		{
			m_transform    = t;
			m_startLocation = m_transform.position;
			m_enabled      = true;

			DistanceTooltip.ShowTooltip();
		}

		public void Disable()
		{
			DistanceTooltip.HideTooltip();

			m_transform    = null;
			m_startLocation = Vector3.zero;

			SetLine(Vector3.zero, Vector3.zero);
			m_enabled = false;
		}

		private void Update()
		{
			// Unity's null check on m_transform stops updates if the tracked object is destroyed
			// after Enable.
			if (m_enabled && m_transform)
			{
				SetLine(m_startLocation, m_transform.position);
			}
		}

		private void SetLine(Vector3 v1, Vector3 v2)
		{
			LineRenderer.SetPosition(0, v1);
			LineRenderer.SetPosition(1, v2);

			SetDistance(v1, v2);
		}

		private void SetDistance(Vector3 v1, Vector3 v2)
		{
			float x = v2.x - v1.x;
			float y = v2.y - v1.y;
			float z = v2.z - v1.z;

			TextParent.position = new Vector3(
				v1.x + x / 2f,
				v1.y + y / 2f,
				v1.z + z / 2f
			);
			m_scalingService.GetScalingFactor();
			// Each axis is scaled before the length is taken. For example, offset (1,2,0) with
			// factors (2,1,1) gives sqrt(4+4) ≈ 2.83.
			x *= m_scalingService.ScaleFactorX;
			y *= m_scalingService.ScaleFactorY;
			z *= m_scalingService.ScaleFactorZ;

			double distance = System.Math.Sqrt(x * x + y * y + z * z);
			DistanceTooltip.Text = m_unitSystemService.ToDisplayString((float)distance, "Distance", 1000);
		}
	}
}
