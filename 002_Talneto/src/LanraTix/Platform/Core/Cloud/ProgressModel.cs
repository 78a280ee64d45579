/*
 * Holds a progress value and a completion flag that callers set freely.
 */
using System;

namespace Talneto.LanraTix.Platform.Core.Cloud
{
    public sealed class ProgressModel
    {
        public float Progress { get; set; }
        public bool Done { get; set; }
    }
}
