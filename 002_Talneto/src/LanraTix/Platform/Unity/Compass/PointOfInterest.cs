/*
 * Holds an immutable compass target: an identifier, the transform to point at, a display name and
 * a pointer color, all set once in the constructor.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Compass
{
    public class PointOfInterest
    {
        /// <summary>
        /// The NotNull annotations only inform code analysis; the constructor itself does not
        /// reject null arguments.
        /// </summary>
        [NotNull] public string ID { get; }
        [NotNull] public Transform Target { get; }
        [NotNull] public string Name { get; }
        [NotNull] public Color PointerColor { get; }

        public PointOfInterest([NotNull] string id, [NotNull] Transform target, [NotNull] string name, [NotNull] Color pointerColor)
        {
            ID = id;
            Target = target;
            Name = name;
            PointerColor = new Color(pointerColor.r, pointerColor.g, pointerColor.b, 0);     // Clear alpha as we only use RGB at the moment
        }
    }
}
