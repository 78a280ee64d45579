/*
 * Holds one color as four integer channels, R, G, B and A, on the 0–255 scale that ColorModelEx
 * divides by 255 to get Unity's 0–1 floats.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class ColorModel
    {
        public int R { get => r; set => r = value; }
        public int G { get => g; set => g = value; }
        public int B { get => b; set => b = value; }
        public int A { get => a; set => a = value; }

        [SerializeField] private int r;
        [SerializeField] private int g;
        [SerializeField] private int b;
        [SerializeField] private int a;
    }
}
