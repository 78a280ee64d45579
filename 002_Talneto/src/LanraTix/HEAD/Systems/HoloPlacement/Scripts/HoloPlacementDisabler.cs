namespace Talneto.LanraTix.HEAD.Systems.HoloPlacement.Scripts
{
    using UnityEngine;

    public class HoloPlacementDisabler : MonoBehaviour
    {
        private void Awake()
        {
#if UNITY_ANDROID
            gameObject.SetActive(false);
#endif
        }
    }
}
