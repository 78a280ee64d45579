using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.Utilities.Collections
{
    /// <summary>
    /// Lays out its active children in a grid of cells, left to right then top to bottom, centred
    /// on this object. With Columns 0 the children form one row.
    /// </summary>
    public class LanraTixGridObjectCollection : MonoBehaviour
    {
        public float CellWidth = 0.2f;
        public float CellHeight = 0.2f;
        public int Columns;

        private void OnEnable() => UpdateCollection();

        public void UpdateCollection()
        {
            int count = 0;
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf) count++;
            }
            if (count == 0) return;

            int columns = Columns > 0 ? Mathf.Min(Columns, count) : count;
            int rows = (count + columns - 1) / columns;
            var origin = new Vector3(-(columns - 1) * CellWidth / 2f, (rows - 1) * CellHeight / 2f, 0f);

            int index = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                child.localPosition = origin + new Vector3(index % columns * CellWidth, -(index / columns) * CellHeight, 0f);
                index++;
            }
        }
    }
}
