// Stand-in for UnlimitedScrollUI.GridUnlimitedScroller (Unlimited Scroll UI): creates every cell at once under this object
// (there is no viewport to limit them to) and tells each it is visible.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnlimitedScrollUI
{
    public class GridUnlimitedScroller : MonoBehaviour
    {
        private readonly List<GameObject> m_cells = new List<GameObject>();

        public void Generate(GameObject newCell, int newTotalCount, Action<int, ICell> onGenerate)
        {
            Clear();
            for (var i = 0; i < newTotalCount; i++)
            {
                var go = Instantiate(newCell, transform);
                m_cells.Add(go);
                var cell = go.GetComponent<ICell>();
                onGenerate?.Invoke(i, cell);
                cell?.OnBecomeVisible(ScrollerPanelSide.NoSide);
            }
        }

        public void Clear()
        {
            foreach (var go in m_cells)
            {
                if (go == null) continue;
                go.GetComponent<ICell>()?.OnBecomeInvisible(ScrollerPanelSide.NoSide);
                Destroy(go);
            }
            m_cells.Clear();
        }
    }
}
