using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.InputUtility
{
    /// <summary>
    /// What a pointer ray hit: the object (null for none), where the ray starts and where it ends.
    /// </summary>
    public class HitData
    {
        public HitData(GameObject gameObject, Vector3 start, Vector3 end)
        {
            GameObject = gameObject;
            Start = start;
            End = end;
        }

        public GameObject GameObject { get; set; }
        public Vector3 Start { get; set; }
        public Vector3 End { get; set; }
    }
}
