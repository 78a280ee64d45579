/*
 * Shared setup for modeling menu buttons: SetButton applies the icon and a counter-rotation, then
 * passes control to the subclass's FinalizeButton for the tooltip and click wiring.
 */
using Talneto.LanraTixHead.Systems.Modeling;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTixPlatform.Systems.Modeling
{
    public abstract class ModelingButtonBase : MonoBehaviour
    {
        [SerializeField]
        private Image m_image;
        [SerializeField]
        private Transform m_transformToRotate;

        protected abstract void FinalizeButton(ModelingContextMenu modelingMenu, ModelingInfo modelingInfo, ModelingAction modelingAction);

        public void SetButton(ModelingContextMenu modelingMenu, ModelingInfo modelingInfo, ModelingAction modelingAction)
        {
            m_image.sprite = modelingInfo.Icon;
            // Counters this object's own z rotation, e.g. a button at 90 degrees gets -90 locally,
            // so the content stays upright.
            m_transformToRotate.localEulerAngles = new Vector3(0, 0, -transform.localEulerAngles.z);

            FinalizeButton(modelingMenu, modelingInfo, modelingAction);
        }
    }
}
