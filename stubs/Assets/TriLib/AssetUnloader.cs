// Stand-in for TriLibCore.AssetUnloader (TriLib 2): frees a loaded model's allocations when the model is destroyed.
using System.Collections.Generic;
using UnityEngine;

namespace TriLibCore
{
    public class AssetUnloader : MonoBehaviour
    {
        public List<Object> Allocations = new List<Object>();

        private void OnDestroy()
        {
            foreach (var allocation in Allocations)
                if (allocation != null) Destroy(allocation);
        }
    }
}
