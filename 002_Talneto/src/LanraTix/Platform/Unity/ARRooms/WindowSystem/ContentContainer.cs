using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem
{
    /// <summary>
    /// Base of the content shown inside a HoloWindow. The factory clones the prefab it is given and
    /// injects the copy.
    /// </summary>
    public abstract class ContentContainer : MonoBehaviour
    {
        public class Factory : PlaceholderFactory<ContentContainer, ContentContainer>
        {
        }
    }
}
