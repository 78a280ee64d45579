/*
 * Serializable snapshot of the clipping tool: which side is clipped, the shape as an integer, and
 * its transform values.
 */
using Assets.Talneto.LanraTixPlatform.Platform.Unity.Serialization;
using Talneto.LanraTix.Geology.Unity.Services;
using System;

namespace Talneto.LanraTix.Geology.Unity.Serialization
{
    [Serializable]
    public class ClippingToolServiceDto : IDto
    {
        public bool ClippingSide;
        public int ClippingShape;
        public TransformValues TransformValues;
    }

}
