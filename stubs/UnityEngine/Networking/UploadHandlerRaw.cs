// Stand-in for UnityEngine.Networking.UploadHandlerRaw (Unity engine): a byte-array body.
namespace UnityEngine.Networking
{
    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }
}
