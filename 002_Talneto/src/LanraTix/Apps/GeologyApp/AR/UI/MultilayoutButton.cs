/*
 * Forwards click-listener calls to both Buttons of a layout pair through SetOnBoth, so one call
 * covers either layout. Removal needs the same delegate instance that was added.
 * RemoveAllFromClick clears listeners added from code, but not ones set in the Inspector.
 */
using UnityEngine.Events;
using UnityEngine.UI;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    [System.Serializable]
    public class MultilayoutButton : MultilayoutUIObject<Button>
    {
        public void AddListenerToClick(UnityAction action)
        {
            SetOnBoth(x => { 
                x.onClick.AddListener(action); });
        }
        public void RemoveFromClick(UnityAction action)
        {
            SetOnBoth(x =>
            {
                x.onClick.RemoveListener(action);
            });
        }
        public void RemoveAllFromClick()
        {
            SetOnBoth(x =>
            {
                x.onClick.RemoveAllListeners();
            });
        }
    }
}
