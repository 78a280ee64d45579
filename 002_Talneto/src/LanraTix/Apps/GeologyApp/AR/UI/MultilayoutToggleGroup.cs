/*
 * Carries which toggles are on across a layout swap between two ToggleGroupPublic instances.
 * OnBeforeLayoutChange reads the group that is active in the hierarchy and records the sibling
 * index of each switched-on toggle's parent. OnLayoutChanged then switches on exactly those
 * toggles in the newly active group whose parents have the recorded indices. Toggles are matched
 * only by their parent's sibling index, so both layouts need their toggle parents in the same
 * order.
 */
using System.Collections.Generic;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    [System.Serializable]
    public class MultilayoutToggleGroup : MultilayoutUIObject<ToggleGroupPublic>
    {
        private List<int> m_activeIndicies = new List<int>();

        private void SaveIndicies(ToggleGroupPublic group)
        {
            if (group == null) return;
            m_activeIndicies = new List<int>();
            var toggles = group.GetToggles();
            for (int i = 0; i < toggles.Count; i++)
            {
                // If the toggles under the first and third children are on, the saved list becomes
                // [0, 2].
                var otherId = toggles[i].transform.parent.GetSiblingIndex();
                if (toggles[i].isOn) m_activeIndicies.Add(otherId);
            }
        }

        private void ApplySaved(ToggleGroupPublic group)
        {
            if (group == null) return;
            var toggles = group.GetToggles();
            for (int i = 0; i < toggles.Count; i++)
            {
                var otherId = toggles[i].transform.parent.GetSiblingIndex();
                toggles[i].isOn = m_activeIndicies.Contains(otherId);
            }
        }


        private ToggleGroupPublic GetActive()
        {
            ToggleGroupPublic toggleGroup = null;
            SetOnBoth(x =>
            {
                // If both groups are active, whichever one SetOnBoth visits last wins. If neither
                // is active, the result is null and saving or applying returns early.
                if (x.gameObject.activeInHierarchy)
                    toggleGroup = x;
            }); 
            return toggleGroup;
        }

        protected override void DoInit() 
        {
            Init();
            // allowSwitchOff lets ApplySaved turn every toggle off when nothing was saved.
            SetOnBoth(x => x.allowSwitchOff = true);
        }

        public override void OnLayoutChanged()
        {
            ApplySaved(GetActive());
        }

        public  void OnBeforeLayoutChange()
        {
            SaveIndicies(GetActive());
        }
    } 
}
