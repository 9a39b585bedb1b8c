namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces
{
    /// <summary>
    /// Defines Plug-n-Play notification callbacks
    /// </summary>
    public interface IPlugNPlayNotitificationCallback
    {
        /// <summary>
        /// On COM port arrival notification callback
        /// </summary>
        void OnComPortArrival(string name);

        /// <summary>
        /// On COM port removal notification callback
        /// </summary>
        void OnComPortRemoval(string name);
    }
}
