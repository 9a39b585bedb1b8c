using System.Runtime.InteropServices;

/// <summary>
/// Buffer of the HART kernel driver's get/set read mask controls: 0x01 selects burst frames, 0x02
/// responses to this master.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct ReadMaskData
{
    public byte RcvMask;
}
