/*
 * Zenject placeholder factory that creates a GameObject from a WellCoreItem argument.
 */
using Talneto.LanraTix.Geology.MRTK.Tools;

using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class WellCoreItemFactory : PlaceholderFactory<WellCoreItem, GameObject>
    {
        
    }
}
