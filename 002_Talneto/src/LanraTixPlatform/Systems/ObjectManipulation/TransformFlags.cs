using System;
namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    /// <summary>
    /// How to constraint a manipation, for example just move or also rotate and scale. The transform flags are combinable.
    /// </summary>
    [Flags]
    public enum TransformFlags
    {
        /// <summary>
        /// Combine the flags, for example Move | Rotate gives the value 3.
        /// </summary>
        None = 0,
        Move = 1 << 0,
        Rotate = 1 << 1,
        Scale = 1 << 2
    }
}
