/*
 * Lets a scene object carry a settable cloud post identifier string.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.MRTK.UIControl.TimelinePanel
{
    public class PostHelper : MonoBehaviour
    {
        public string CloudPostID { get; set; }
    }
}
