using UnityEngine;

public static class RectTransformExtensions
{
    /// <summary>
    ///     Sets the width of this RectTransform.
    /// </summary>
    public static void SetWidth(this RectTransform rt, float width)
    {
        rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
    }

    /// <summary>
    ///     Sets the height of this RectTransform.
    /// </summary>
    public static void SetHeight(this RectTransform rt, float height)
    {
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
    }

    /// <summary>
    ///     Sets the left offset of this RectTransform.
    /// </summary>
    public static void SetLeft(this RectTransform rt, float left)
    {
        rt.offsetMin = new Vector2(left, rt.offsetMin.y);
    }

    /// <summary>
    ///     Sets the right offset of this RectTransform.
    /// </summary>
    public static void SetRight(this RectTransform rt, float right)
    {
        // offsetMax is measured from the upper anchor, so a positive right inset is stored
        // negated.
        rt.offsetMax = new Vector2(-right, rt.offsetMax.y);
    }

    /// <summary>
    ///     Sets the top offset of this RectTransform.
    /// </summary>
    public static void SetTop(this RectTransform rt, float top)
    {
        // Same sign flip as SetRight: a positive top inset moves the edge down.
        rt.offsetMax = new Vector2(rt.offsetMax.x, -top);
    }

    /// <summary>
    ///     Sets the bottom offset of this RectTransform.
    /// </summary>
    public static void SetBottom(this RectTransform rt, float bottom)
    {
        rt.offsetMin = new Vector2(rt.offsetMin.x, bottom);
    }

    /// <summary>
    ///     Sets this RectTransform's rotationx value.
    /// </summary>
    public static void SetRotationX(this RectTransform rt, float value)
    {
        // Euler angles read back may be renormalised, so the other two axes can come back as
        // equivalent values.
        var euler = rt.localRotation.eulerAngles;

        rt.localRotation = Quaternion.Euler(value, euler.y, euler.z);
    }

    /// <summary>
    ///     Sets this RectTransform's rotationy value.
    /// </summary>
    public static void SetRotationY(this RectTransform rt, float value)
    {
        var euler = rt.localRotation.eulerAngles;

        rt.localRotation = Quaternion.Euler(euler.x, value, euler.z);
    }

    /// <summary>
    ///     Sets this RectTransform's rotationz value.
    /// </summary>
    public static void SetRotationZ(this RectTransform rt, float value)
    {
        var euler = rt.localRotation.eulerAngles;

        rt.localRotation = Quaternion.Euler(euler.x, euler.y, value);
    }
}
