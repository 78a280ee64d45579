// Stand-in for OVRResult<TValue, TStatus> (Meta XR Core SDK): the status of an operation and its value.
public readonly struct OVRResult<TValue, TStatus>
{
    public OVRResult(bool success, TStatus status, TValue value) { Success = success; Status = status; Value = value; }

    public bool Success { get; }
    public TStatus Status { get; }
    public TValue Value { get; }

    public override string ToString() => Status.ToString();
}
