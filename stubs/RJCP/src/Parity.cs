// Stand-in for RJCP.IO.Ports.Parity (RJCP SerialPortStream library).
namespace RJCP.IO.Ports
{
    public enum Parity
    {
        None,
        Odd,
        Even,
        Mark,
        Space
    }
}
