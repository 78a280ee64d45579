/*
 * Keeps a pair of Toggles in step. Setting isOn writes both toggles and fires their listeners. A
 * user change on one toggle is copied to the other with SetIsOnWithoutNotify, so the copy cannot
 * bounce back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    [System.Serializable]
    public class MultilayoutToggle : MultilayoutUIObject<Toggle>
    {
        //Must be public for binding
        public bool isOn { set => SetBool(value); }


        private void SetBool(bool value)
        {
            SetOnBoth(x =>
            {
                x.isOn = value;
            });
        }
        protected override void DoInit()
        {
            base.DoInit();
            SetOnBoth((Toggle x) => { x.onValueChanged.AddListener((isOn) => { GetOtherObject(x).SetIsOnWithoutNotify(isOn); }); });
        }
    }
}
