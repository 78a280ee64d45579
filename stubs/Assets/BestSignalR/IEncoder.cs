// Stand-in for Best.SignalR.IEncoder (Best SignalR): turns hub values into bytes and back.
using System;
using Best.HTTP.Shared.PlatformSupport.Memory;

namespace Best.SignalR
{
    public interface IEncoder
    {
        BufferSegment Encode<T>(T value);
        T DecodeAs<T>(BufferSegment buffer);
        object ConvertTo(Type toType, object obj);
    }
}
