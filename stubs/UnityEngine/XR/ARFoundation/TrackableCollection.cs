// Stand-in for UnityEngine.XR.ARFoundation.TrackableCollection<T> (AR Foundation): the trackables a manager holds.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.XR.ARFoundation
{
    public struct TrackableCollection<TTrackable> : IEnumerable<TTrackable>
    {
        private readonly List<TTrackable> m_Items;
        internal TrackableCollection(List<TTrackable> items) { m_Items = items; }
        /// <summary>
        /// A default collection counts 0 and enumerates nothing here; AR Foundation throws
        /// InvalidOperationException.
        /// </summary>
        public int count => m_Items?.Count ?? 0;
        public IEnumerator<TTrackable> GetEnumerator() => (m_Items ?? new List<TTrackable>()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
