using System;

namespace Talneto.LanraTix.Data.Geometry
{
    /// <summary>8-bit floats stored as 1 sign, 4 exponent (bias 7) and 3 mantissa bits; 0x7F/0xFF are NaN.</summary>
    public static class Float8Converter
    {
        public static float ConvertBitsToSingle(byte bits)
        {
            int sign = (bits & 0x80) != 0 ? -1 : 1, exponent = (bits >> 3) & 0xF, mantissa = bits & 0x7;
            if (exponent == 0xF && mantissa == 0x7) return float.NaN;
            return exponent == 0
                ? sign * mantissa / 8f * MathF.Pow(2, -6)
                : sign * (1 + mantissa / 8f) * MathF.Pow(2, exponent - 7);
        }
    }
}
