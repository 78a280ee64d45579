using UnityEngine;

using Talneto.LanraTix.Platform.Unity.ARRooms.Domain;
using Talneto.LanraTix.Platform.Unity.ARRooms.Networking;

namespace Talneto.LanraTix.Platform.Unity.ARRooms.UIControls
{
    /// <summary>
    /// Caches the scene's Space3D root.
    /// </summary>
    public class SpaceController : MonoBehaviour
    {
        public GameObject m_room;

        // Returns the Space3D object, looked up by name when not yet set
        public GameObject FindOrCreateSpace3D()
        {
            // It is looked up by name only when the reference is null. A failed lookup stays null
            // and is searched again on the next call.
            if(m_room == null)
                m_room = GameObject.Find(ProjectSettings.Space3DName);
            return m_room;
        }
    }
}
