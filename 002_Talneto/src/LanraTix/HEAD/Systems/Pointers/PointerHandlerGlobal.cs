/*
 * A MonoBehaviour that gets an IPointerService from Zenject through Construct and keeps it in a
 * private field.
 */
using Talneto.LanraTix.Platform.Unity.Services;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.HEAD.Systems.Pointers
{
    public class PointerHandlerGlobal : MonoBehaviour
    {
        private IPointerService m_pointerService;

        [Inject]
        public void Construct(IPointerService pointerService)
        {
            m_pointerService = pointerService;
        }
    }
}
