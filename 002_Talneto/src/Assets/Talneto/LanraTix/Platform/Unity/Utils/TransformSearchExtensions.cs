using System;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.Utils
{
    public static class TransformSearchExtensions
    {
        /// <summary>
        /// Depth-first, pre-order search of the descendants for the first that matches; null on a
        /// null parent or when none matches.
        /// </summary>
        public static Transform FindChildRecursiveWithPredicate(this Transform parent, Predicate<Transform> match)
        {
            if (parent == null) return null;
            foreach (Transform child in parent)
            {
                if (child == null) continue;
                if (match(child)) return child;
                var found = child.FindChildRecursiveWithPredicate(match);
                if (found != null) return found;
            }
            return null;
        }
    }
}
