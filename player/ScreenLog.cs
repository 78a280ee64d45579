// The player's view of the screen: logs when a screen's object is shown, as a user would see it appear.
using UnityEngine;

namespace Player
{
    public class ScreenLog : MonoBehaviour
    {
        private void OnEnable() => Debug.Log($"screen shown: {name}");
    }
}
