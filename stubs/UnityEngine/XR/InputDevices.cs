// Stand-in for UnityEngine.XR.InputDevices (Unity XR): the device list, always empty here.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public static class InputDevices
    {
        public static InputDevice GetDeviceAtXRNode(XRNode node) => default;
        public static void GetDevices(List<InputDevice> inputDevices) => inputDevices?.Clear();
        public static void GetDevicesWithCharacteristics(InputDeviceCharacteristics desiredCharacteristics, List<InputDevice> inputDevices) => inputDevices?.Clear();
    }
}
