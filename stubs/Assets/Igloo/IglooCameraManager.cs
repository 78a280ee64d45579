// Stand-in for Igloo.IglooCameraManager (Igloo Toolkit): stereo state and eye distance of the Igloo cameras; there is no Igloo display.
using UnityEngine;

namespace Igloo
{
    public class IglooCameraManager : MonoBehaviour
    {
        public bool Stereo { get; private set; }
        public float IPD { get; private set; }

        public void SetStereoState(bool state) => Stereo = state;
        public void SetIPD(float ipd) => IPD = ipd;
    }
}
