// Stand-in for Vuplex.WebView.BaseKeyboard (Vuplex 3D WebView): the on-screen keyboard.
using UnityEngine;

namespace Vuplex.WebView
{
    public class BaseKeyboard : MonoBehaviour
    {
    }
}
