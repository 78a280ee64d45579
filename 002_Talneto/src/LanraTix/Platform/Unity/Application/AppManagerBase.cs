using Talneto.LanraTix.Geology.Unity.Application;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Application
{
    /// <summary>
    /// Base of the front ends' AppManagers. When Unity wakes it (after the scene's installers have
    /// bound the services), it fills the application constants, runs the front end's configuration,
    /// then registers the platform's and the geology's commands, admins, inspectors and serializers.
    /// </summary>
    public abstract class AppManagerBase : MonoBehaviour
    {
        public Sprite AppIcon;
        public Sprite InfoImage;

        public virtual void Awake()
        {
            SetupApplication();
            SetupConfiguration();
            ApplicationServices.SetupServices();
            GeologyServices.SetupServices();
        }

        protected abstract void SetupApplication();

        protected abstract void SetupConfiguration();
    }
}
