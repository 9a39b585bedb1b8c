/*
 * Declares a port's identity as an enum value, an integer and a name.
 */
namespace Velledex.CdbServices.SerialCommInterfaces
{
    public interface IPort
    {
        EPortId ePortId { get; }

        int iPortId { get; }

        string portName { get; }
    }
}
