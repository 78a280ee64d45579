// Stand-in for NaughtyAttributes.EButtonEnableMode (NaughtyAttributes): when a [Button] is enabled in the inspector.
namespace NaughtyAttributes
{
    public enum EButtonEnableMode { Always, Editor, Playmode }
}
