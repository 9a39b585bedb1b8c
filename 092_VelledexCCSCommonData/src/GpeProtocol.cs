namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// Marker type standing for the GPE protocol (generic devices such as Modbus devices reached through
    /// the GPE channel).
    /// </summary>
    public class GpeProtocol : IProtocol
    {
    }
}
