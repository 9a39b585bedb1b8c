// Stand-in for RJCP.IO.Ports.StopBits (RJCP SerialPortStream library).
namespace RJCP.IO.Ports
{
    public enum StopBits
    {
        One,
        One5,
        Two
    }
}
