namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// Specification for an object that can evaluate messages received from HSI devices.
    /// </summary>
    public interface IResponseValidator
    {
        /// <summary>
        /// Converts HSI response information into a validation result.
        /// </summary>
        /// <param name="hostSpecifier">
        /// A description of the HSI response received from the device.
        /// </param>
        /// <returns>
        /// The result of the response evaluation.
        /// </returns>
        HsiRequestCompletion EvaluateResponse(HostSpecifierBase hostSpecifier);
    }
}
