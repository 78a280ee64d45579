// Stand-in for Igloo.PlayerManager (Igloo Toolkit): the Igloo player's settings; it moves the player only on Teleport.
using UnityEngine;

namespace Igloo
{
    public class PlayerManager : MonoBehaviour
    {
        public enum ROTATION_INPUT { STANDARD, WARPER, GYROSC, MOUSE, CONTROLLER }

        public ROTATION_INPUT rotationInput = ROTATION_INPUT.STANDARD;
        public bool PlayerFrozen;
        public Crosshair crosshair;
        public float SmoothTime;

        public void Teleport(Vector3 position) => transform.position = position;
    }
}
