// Stand-in for UnityEngine.EventSystems.BaseInputModule (Unity UI): an input module with nothing to process.
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        public abstract void Process();
        public virtual bool IsPointerOverGameObject(int pointerId) => false;
    }
}
