/*
 * Fades its text in over 0.2 s each time it is enabled. OnTap pulses the icon to scale 1.4 and
 * back, each half taking 0.2 s, and calls the optional callback after about 0.4 s.
 */
namespace Talneto.LanraTix.HEAD.Systems.HoloPlacement.Scripts
{
    using UnityEngine;
    using TMPro;
    using DG.Tweening;
    using UnityEngine.UI;

    public class HoloPlacementIndicator : MonoBehaviour
    {
        public TMP_Text Text;
        public Image Icon;

        private void OnEnable()
        {
            Text.DOFade(1f, 0.2f).From(0f);
        }

        public void OnTap(System.Action _callback = null)
        {
            Icon.transform.DOScale(1.4f, 0.2f).OnComplete(() =>
            {
                Icon.transform.DOScale(1f, 0.2f).OnComplete(() =>
                {
                    _callback?.Invoke();
                });
            });
        }
    }
}
