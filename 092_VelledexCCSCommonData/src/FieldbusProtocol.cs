namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// Marker type standing for the Foundation Fieldbus protocol.
    /// </summary>
    public class FieldbusProtocol : IProtocol
    {
    }
}
