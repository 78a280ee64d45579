// Stand-in for Igloo.Crosshair (Igloo Toolkit): the player's crosshair.
using UnityEngine;

namespace Igloo
{
    public class Crosshair : MonoBehaviour
    {
        public bool IsHidden { get; private set; }

        public void ForceHide(bool hide) => IsHidden = hide;
    }
}
