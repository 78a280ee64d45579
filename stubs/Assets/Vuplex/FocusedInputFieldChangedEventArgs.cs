// Stand-in for Vuplex.WebView.FocusedInputFieldChangedEventArgs (Vuplex 3D WebView).
using System;

namespace Vuplex.WebView
{
    public class FocusedInputFieldChangedEventArgs : EventArgs
    {
        public FocusedInputFieldChangedEventArgs(FocusedInputFieldType type) { Type = type; }

        public FocusedInputFieldType Type { get; }
    }
}
