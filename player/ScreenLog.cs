// The player's view of the screen: writes to the console when a screen's object is shown, as a user would see it appear
// (straight to the console, since the app may turn Unity's logger off).
using System;
using UnityEngine;

namespace Player
{
    public class ScreenLog : MonoBehaviour
    {
        private void OnEnable() => Console.WriteLine($"screen shown: {name}");
    }
}
