/*
 * Declares an empty MonoBehaviour with no state or behaviour.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar
{
    public class NewAvatar : MonoBehaviour
    {
    }
}
