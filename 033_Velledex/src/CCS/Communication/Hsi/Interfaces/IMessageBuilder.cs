using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// Specification for an object that can create the bytecode for HSI messages.
    /// </summary>
    public interface IMessageBuilder
    {
        /// <summary>
        /// Assembles the bytecode message corresponding to the given HSI request.
        /// </summary>
        /// <param name="hsiRequest">
        /// The details of the communication request to send to the device.
        /// </param>
        /// <returns>
        /// A description of the bytecode message that encapsulates the given
        /// HSI request.
        /// </returns>
        HostSpecifierBase ComposeRequest(HsiRequestBase hsiRequest);

        /// <summary>
        /// Assembles the bytecode message corresponding to the given HSI request.
        /// </summary>
        /// <param name="hsiRequest">
        /// The details of the communication request to send to the device.
        /// </param>
        /// <returns>
        /// A description of the bytecode message that encapsulates the given
        /// HSI request.
        /// </returns>
        HostSpecifierBase ComposeRequest(IdentifyRequest hsiRequest);

        /// <summary>
        /// Converts an incoming HSI response from the device into a bytecode message.
        /// </summary>
        /// <param name="hostSpecifier">
        /// A description of the bytecode message describing the HSI response received
        /// from the device.
        /// </param>
        /// <returns>
        /// The response data from the device.
        /// </returns>
        ResponseBase DecomposeResponse(HostSpecifierBase hostSpecifier);

        /// <summary>
        /// Reconstructs device information from iDevices Identify response to identify the device.
        /// </summary>
        /// <returns>
        /// The device information defined in the Identity Response.
        /// </returns>
        DeviceInformation FetchDeviceInformation(HostSpecifierBase hostSpecifier);
    }
}
