/*
 * A serializable record of a location and an actor number, whose ActorNumber defaults to
 * int.MinValue rather than zero.
 */
using System;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Platform.Unity.Services
{
    [Serializable]
    public class SpectatorInfo
    {
        public int Location;
        public int ActorNumber = int.MinValue;
    }
}
