// Stand-in for UnityEngine.UI.AspectRatioFitter (Unity UI): the aspect mode and ratio.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class AspectRatioFitter : UIBehaviour, ILayoutSelfController
    {
        public float aspectRatio { get; set; } = 1f;
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }
}
