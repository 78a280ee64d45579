// Stand-in for UnityEngine.UIElements.Button (UI Toolkit): named by an alias in the code; nothing of it is called.
namespace UnityEngine.UIElements
{
    public class Button
    {
        public string text { get; set; }
    }
}
