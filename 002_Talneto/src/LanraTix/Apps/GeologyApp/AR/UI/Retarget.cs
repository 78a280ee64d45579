/*
 * Every LateUpdate, once both delegates are set, reads a Vector4 from source and passes it to
 * target.
 */
using System;
using UnityEngine;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    public class Retarget : MonoBehaviour
    {
        public Func<Vector4> source;
        public Action<Vector4> target;

        public void LateUpdate()
        {
            if (source == null || target == null) return;
            target?.Invoke(source());
        }
    }
}
