/*
 * A layout pair of UI Images with nothing added to its base.
 */
using UnityEngine.UI;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    [System.Serializable]
    public class MultilayoutImage : MultilayoutUIObject<Image>
    {
    }
}
