/*
 * Moves the object to the last sibling each time it is enabled, so it draws above its UI siblings.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.AR.Dialogs
{
	public class BringToFront : MonoBehaviour
	{
		void OnEnable()
		{
			transform.SetAsLastSibling();
		}
	}
}
