/*
 * Binds each non-null scriptable object in Scriptables into the Zenject container as a single
 * instance under its runtime type and all of its interfaces. ContextMenuHeadService is bound the
 * same way. NonLazy makes the container create the bindings when it is built rather than on first
 * request.
 */
using UnityEngine;
using NaughtyAttributes;
using Zenject;
using System.Linq;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTixHead.Systems.ContextMenus;

namespace Talneto.LanraTixHead.Systems.UIAura.Scripts
{
    public class UIAuraInstaller : MonoInstaller
    {
        [SerializeField, Expandable]
        public ApplicationScriptables Scriptables;
        private static bool m_sceneInstalled;

        public override void InstallBindings()
        {
            foreach (ScriptableObject so in Scriptables.scriptableObjects.Where(s => s != null))
            {
                // GetType returns the concrete subclass, so consumers can resolve each asset by
                // that exact type as well as by any interface it implements.
                var soType = so.GetType();
                Container.BindInterfacesAndSelfTo(soType).FromInstance(so).AsSingle().NonLazy();
            }

            Container.BindInterfacesAndSelfTo<ContextMenuHeadService>().AsSingle().NonLazy();
        }
    }
}
