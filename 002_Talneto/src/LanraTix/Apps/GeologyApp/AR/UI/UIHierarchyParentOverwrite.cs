/*
 * Every LateUpdate, and also in edit mode because of ExecuteAlways, moves this RectTransform under
 * parentOverwrite for a moment. There it sets anchoredPosition and sizeDelta to the configured
 * values, then moves it back to its real parent. The move back keeps world placement, so the
 * values are applied in parentOverwrite's space while the object stays in its own hierarchy.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    [ExecuteAlways]
    public class UIHierarchyParentOverwrite : MonoBehaviour
    {
        public RectTransform parentOverwrite;
        public Vector2 parentAnchorPos;
        public Vector2 parentSizeDelta;
        private RectTransform m_parent;
        private RectTransform m_rectTrans;
        private bool m_updating;

        public void OnRectTransformDimensionsChange()
        {
        }
        private async void SmallDelayUpdateSize()
        {
            if (m_updating)
                return;
            m_updating = true;
            await Task.Delay(100);
            UpdateSize();
            m_updating = false;
        }

        //Must be late update to fix size change before UI is used to get size
        public void LateUpdate()
        {
            UpdateSize();
        }

        private void UpdateSize()
        {
            m_rectTrans = GetComponent<RectTransform>();
            // The real parent is read again on every call, so a later reparent is respected.
            m_parent = transform.parent.GetComponent<RectTransform>();
            try
            {
                // Passing true keeps the world placement, so the values below are applied relative
                // to parentOverwrite.
                transform.SetParent(parentOverwrite, true);
            }
            catch { }
            m_rectTrans.anchoredPosition = parentAnchorPos;
            m_rectTrans.sizeDelta = parentSizeDelta;
            try
            {
                // The default for SetParent keeps world position, so the placement computed under
                // parentOverwrite carries over to the real parent.
                transform.SetParent(m_parent);
            }
            catch { }
        }


    }
}
