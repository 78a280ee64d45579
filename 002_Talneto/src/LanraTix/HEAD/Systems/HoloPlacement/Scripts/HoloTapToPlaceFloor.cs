/*
 * Empty MonoBehaviour; HoloPlacementHandler keeps a public reference of this type.
 */
using UnityEngine;

namespace Talneto.LanraTix.HEAD.Systems.HoloPlacement.Scripts
{
    public class HoloTapToPlaceFloor : MonoBehaviour
    {
    }
}
