using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    /// <summary>
    /// Helpers to move one RectTransform's on-screen position into another's anchored space.
    /// </summary>
    public static class RectTransformUtils
    {
        /// <summary>
        /// Copies a RectTransforms and returns the new anchored position
        /// </summary>
        /// <param name="from">The RectTransform to copy</param>
        /// <param name="to">The RectTransform to paste the copy to</param>
        /// <returns>Returns the calculated anchored position</returns>
        public static Vector2 SwitchToRectTransform(this RectTransform from, RectTransform to)
        {
            return CopyRectTransform(from, to);
        }

        /// <summary>
        /// Copies a RectTransforms and returns the new anchored position
        /// </summary>
        /// <param name="from">The RectTransform to copy</param>
        /// <param name="to">The RectTransform to paste the copy to</param>
        /// <returns>Returns the calculated anchored position</returns>
        public static Vector2 CopyRectTransform(RectTransform from, RectTransform to)
        {

            // The screen-space position offset of the pivot from the RectTransform corner that is closest to where it should be (from).
            // And while that corner may be 'transform.position', we remove impact of parents with their own transforms transformations.
            Vector2 fromPivotDerivedOffset = new Vector2(from.rect.width * from.pivot.x + from.rect.xMin, from.rect.height * from.pivot.y + from.rect.yMin);
            // A null camera means screen-space overlay, so a canvas drawn with a camera needs a
            // different conversion.
            Vector2 fromScreenSpaceCorner = RectTransformUtility.WorldToScreenPoint(null, from.position);
            fromScreenSpaceCorner += fromPivotDerivedOffset;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(to, fromScreenSpaceCorner, null, out Vector2 localPointInTo);

            Vector2 toPivotDerivedOffset = new Vector2(to.rect.width * to.pivot.x + to.rect.xMin, to.rect.height * to.pivot.y + to.rect.yMin);

            // Shifting the current anchored position by the local offset to the target point,
            // minus to's own pivot offset, aligns to's pivot with from's pivot on screen.
            Vector2 result = to.anchoredPosition + localPointInTo - toPivotDerivedOffset;

            return result;
        }
    }

}
