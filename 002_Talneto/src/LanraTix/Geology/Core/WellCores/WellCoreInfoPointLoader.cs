/*
 * Answers information-point queries for a well core by forwarding them to the CoreSurfaceHelper of
 * the WellCoreItemBehaviour on the same game object, which is looked up on first use and cached.
 * On destroy it also destroys every loaded point still present and empties the list.
 */
using UnityEngine;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Platform.Unity.InformationPoints;
using Talneto.LanraTix.Platform.Unity.Utils;

namespace Talneto.LanraTix.Geology.Core.WellCores
{
	public class WellCoreInfoPointLoader : WellCoreInfoPointLoaderBase
	{
        private WellCoreItemBehaviour m_itemBehaviour;
        private WellCoreItemBehaviour ItemBehaviour
        {
            get
            {
                // Unity's overloaded null check treats a destroyed component as null, so a stale
                // cached reference is looked up again.
                if (m_itemBehaviour != null) return m_itemBehaviour;
                m_itemBehaviour = GetComponent<WellCoreItemBehaviour>();
                return m_itemBehaviour;
            }
        }

        public override string GetPointId => ItemBehaviour?.Item?.Image?.ItemId;

        public override bool GetIsMDVisible(float md)
        {
            // The item's core length bounds which depths count as visible.
            return ItemBehaviour.CoreSurfaceHelper
                .GetIsMDVisible(md, ItemBehaviour.Item.GetWellCoreLength());
        }

        public override Vector3 GetFacingDirection(InformationPointBehaviour point)
        {
            return ItemBehaviour.CoreSurfaceHelper.GetFacingDirection(point);
        }

        public override Vector3 GetPosFromMD(float md, out bool InRange, float angle = 0)
        {
            return ItemBehaviour.CoreSurfaceHelper.GetPosFromMD(md, out InRange, angle);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            foreach (InformationPointBehaviour point in m_loadedPoints)
            {
                if (point == null) continue;
                Destroy(point.gameObject);
            }

            m_loadedPoints.Clear();
        }
    }
}
