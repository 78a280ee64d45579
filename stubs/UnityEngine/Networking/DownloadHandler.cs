// Stand-in for UnityEngine.Networking.DownloadHandler (Unity engine): receives the response body.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;

        public bool isDone { get; internal set; }
        public string error { get; internal set; }
        public byte[] data => GetData();
        public string text => GetText();
        /// <summary>
        /// In this stub, nativeData is the managed byte array itself, not a read-only native array
        /// as in Unity.
        /// </summary>
        public byte[] nativeData => m_Data;

        protected virtual byte[] GetData() => m_Data;
        protected virtual string GetText() => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);

        internal virtual void Receive(byte[] body, UnityWebRequest request) { m_Data = body; isDone = true; }

        public virtual void Dispose() { }
    }
}
