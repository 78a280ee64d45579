using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem
{
    /// <summary>
    /// Keeps how a window's content is fetched, so it can be fetched again.
    /// </summary>
    public class HoloWindowContentLoader : MonoBehaviour
    {
        private Func<Task> m_contentGetter;

        public void SetContentGetter(Func<Task> contentGetter) => m_contentGetter = contentGetter;

        public Task LoadContent() => m_contentGetter?.Invoke() ?? Task.CompletedTask;
    }
}
