/*
 * Registers its CanvasGroup with the nearest HoloWindowCanvasController on this object or a parent
 * at Start, unless AddCanvasToController is cleared.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.ARRooms.UIControls.HolowindowControls
{
    public class HoloWindowCanvasControllerHelper : MonoBehaviour
    {
        public bool AddCanvasToController = true;
        public CanvasGroup Canvas;

        void Start()
        {
            if (AddCanvasToController)
            {
                GetComponentInParent<HoloWindowCanvasController>().AddCanvas(Canvas);
            }
        }
    }
}
