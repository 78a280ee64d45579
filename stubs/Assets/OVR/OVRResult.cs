// Stand-in for OVRResult<TStatus> (Meta XR Core SDK): the status of an operation.
public readonly struct OVRResult<TStatus>
{
    public OVRResult(bool success, TStatus status) { Success = success; Status = status; }

    public bool Success { get; }
    public TStatus Status { get; }

    public override string ToString() => Status.ToString();
}
