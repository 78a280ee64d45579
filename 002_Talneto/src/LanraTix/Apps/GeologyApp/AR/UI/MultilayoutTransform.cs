using UnityEngine;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    /// <summary>
    /// Pairs the portrait and landscape Transforms under one serialized field.
    /// </summary>
    [System.Serializable]
    public class MultilayoutTransform : MultilayoutUIObject<Transform>
    {
    }
}
