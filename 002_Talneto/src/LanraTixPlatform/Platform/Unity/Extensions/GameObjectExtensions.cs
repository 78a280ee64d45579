/*
 * Adds two GameObject helpers: one returns the component of type T already on the object or
 * attaches a new one, and the other searches the object and its parents for a MonoBehaviour of
 * type T.
 */
using UnityEngine;

namespace Talneto.LanraTixPlatform.Platform.Unity.Extensions
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Gets component T or add it when not existing
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject go) where T : Component
        {
            var component = go.GetComponent<T>();
            if (component == null)
            {
                component = go.AddComponent<T>();
            }

            return component;
        }

        public static bool TryGetParentComponent<T>(this GameObject go, out T component, bool searchInactive = true) where T : MonoBehaviour
        {
            component = default;

            // A null object returns false and leaves the out value at default, without throwing.
            if (go == null) 
                return false;
            
            component = go.GetComponentInParent<T>(searchInactive);
            return component != default;
        }
    }
}
