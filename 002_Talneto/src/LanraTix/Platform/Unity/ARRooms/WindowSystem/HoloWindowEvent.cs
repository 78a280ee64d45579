using System;

namespace Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem
{
    /// <summary>
    /// Names the window an event is about.
    /// </summary>
    public class HoloWindowEvent : EventArgs
    {
        public HoloWindowEvent(string id) => Id = id;

        public string Id { get; }
    }
}
