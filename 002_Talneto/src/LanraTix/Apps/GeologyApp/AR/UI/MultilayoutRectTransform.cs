/*
 * A layout pair of RectTransforms with nothing added to its base.
 */
using UnityEngine;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    [System.Serializable]
    public class MultilayoutRectTransform : MultilayoutUIObject<RectTransform>
    {
    }
}
