/*
 * Empty MonoBehaviour, referenced by a public field of HoloPlacementHandler.
 */
namespace Talneto.LanraTix.HEAD.Systems.HoloPlacement.Scripts
{
    using UnityEngine;

    public class HoloTapToPlaceWall : MonoBehaviour
    {
    }
}
