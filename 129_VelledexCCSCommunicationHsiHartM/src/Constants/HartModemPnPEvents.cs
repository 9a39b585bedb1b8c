namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants
{
    /// <summary>
    /// This class defines the port overlap monitoring event types.
    /// </summary>
    public enum HartModemPnPEvents
    {
        /// <summary>
        /// Arrival and removal match the OnComPortArrival and OnComPortRemoval callbacks.
        /// </summary>
        EvtPortArrival = 0,

        EvtPortRemoval = 1,

        // Other spellings of the members above.
        Arrival = EvtPortArrival,
        Removal = EvtPortRemoval
    }
}
