/*
 * A MonoBehaviour with no members, in the spectator mode namespace.
 */
namespace Talneto.LanraTix.HEAD.SpectatorMode
{
    using UnityEngine;

    public class SpectatorModeSceneLoader : MonoBehaviour
    {

    }
}
