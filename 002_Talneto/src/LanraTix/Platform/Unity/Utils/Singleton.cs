using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    /// <summary>
    /// Base class for <see href="https://en.wikipedia.org/wiki/Singleton_pattern">Singletons</see>.
    /// </summary>
    /// <typeparam name="T">Class Type</typeparam>
    public class Singleton<T> : MonoBehaviour
        where T : Singleton<T>
    {
        /// <summary>
        /// Holds the singleton instance.
        /// </summary>
        private static T instance;

        /// <summary>
        /// Singleton instance getter
        /// </summary>
        public static T Instance
        {
            get { return instance; }
            // Subclasses can replace the instance directly, bypassing the duplicate check in
            // Awake.
            protected set { instance = value; }
        }

        /// <summary>
        /// Gets a value indicating whether a <see cref="Singleton{T}"/> instance has been initialized.
        /// </summary>
        /// <value><c>true</c> if is initialized; otherwise, <c>false</c>.</value>
        public static bool IsInitialized
        {
            get { return instance != null; }
        }

        /// <summary>
        /// Sets the singleton instance if it is not already set.
        /// </summary>
        protected virtual void Awake()
        {
            // The first instance to wake keeps the slot. A later one only logs an error and stays
            // alive, so subclasses that override Awake must call base.Awake to register.
            if (instance != null)
            {
                Debug.LogErrorFormat("Trying to instantiate a second instance of singleton class {0}", GetType().Name);
            }
            else
            {
                instance = (T)this;
            }
        }

        /// <summary>
        /// Cleans up singleton that is being destroyed, if its the current instance.
        /// </summary>
        protected virtual void OnDestroy()
        {
            // This guard stops the destruction of a duplicate from clearing the registered
            // instance.
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
