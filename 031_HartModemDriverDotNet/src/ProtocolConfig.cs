using System.Runtime.InteropServices;

/// <summary>
/// Buffer of the HART kernel driver's set protocol control: master type, backoff and retry count,
/// one byte each.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct ProtocolConfig
{
    [MarshalAs(UnmanagedType.U1)]
    public char Master;
    public byte Backoffsecs;
    [MarshalAs(UnmanagedType.U1)]
    public char RetryCount;
}
