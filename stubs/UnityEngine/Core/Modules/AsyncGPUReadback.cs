// Stand-in for UnityEngine.Rendering.AsyncGPUReadback (Unity engine): there is no GPU, so a request completes at once
// with the texture's pixels when it is a readable Texture2D.
using System;
using Unity.Collections;

namespace UnityEngine.Rendering
{
    public struct AsyncGPUReadbackRequest
    {
        internal byte[] m_Data;
        public bool done => true;
        public bool hasError => m_Data == null;
        public int width { get; internal set; }
        public int height { get; internal set; }
        public NativeArray<T> GetData<T>(int layer = 0) where T : struct =>
            new NativeArray<T>(System.Runtime.InteropServices.MemoryMarshal.Cast<byte, T>(m_Data ?? new byte[0]).ToArray(), Allocator.None);
    }

    public static class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex = 0, Action<AsyncGPUReadbackRequest> callback = null)
        {
            var r = new AsyncGPUReadbackRequest { m_Data = (src as Texture2D)?.GetRawTextureData(), width = src?.width ?? 0, height = src?.height ?? 0 };
            callback?.Invoke(r);
            return r;
        }
    }
}
