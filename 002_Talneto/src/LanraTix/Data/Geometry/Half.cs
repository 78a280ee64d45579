/*
 * Wraps the platform half type so that stored 16-bit patterns can be reinterpreted as half values
 * and widened to float.
 */
namespace Talneto.LanraTix.Data.Geometry
{
    /// <summary>IEEE 754 half-precision value, read from its 16 stored bits.</summary>
    public readonly struct Half
    {
        private readonly System.Half m_value;

        private Half(System.Half value) => m_value = value;

        /// <summary>
        /// The bits are reinterpreted as they are; no numeric conversion takes place.
        /// </summary>
        public static Half ToHalf(ushort bits) => new Half(System.BitConverter.UInt16BitsToHalf(bits));

        public static explicit operator float(Half value) => (float)value.m_value;
    }
}
