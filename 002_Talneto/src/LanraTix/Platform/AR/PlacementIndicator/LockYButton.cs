/*
 * Swaps which of the two buttons is visible for the height-lock state and shows the circle outline
 * only while locked. ARPlacementHandler calls Lock and Unlock from its button listeners.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Talneto.LanraTix.Platform.AR.PlacementIndicator
{
	public class LockYButton : MonoBehaviour
	{
		public Button lockButton;
		public Button unlockButton;
		public Image circleOutline;

		public void Unlock()
		{
			lockButton.gameObject.SetActive(true);
			unlockButton.gameObject.SetActive(false);
			circleOutline.gameObject.SetActive(false);
		}

		public void Lock()
		{
			lockButton.gameObject.SetActive(false);
			unlockButton.gameObject.SetActive(true);
			circleOutline.gameObject.SetActive(true);
		}
	}
}
