namespace Velledex.CdbServices.CdbHrdwInterfaces.HrdwInterfaces
{
    /// <summary>
    /// Loop rates of the noise measurement: one noise sample per loop rate step.
    /// </summary>
    public static class IHrdwLoopRate
    {
        public const int MaximumLoopRate = 16;
    }
}

namespace Velledex.CdbServices.CdbHrdwInterfaces.HrdwComm
{
    /// <summary>
    /// Transmit results of the serial link (see ESerialCommStatus).
    /// </summary>
    public static class Returns
    {
        public const uint Success = 0;
    }
}
