namespace Velledex.CCS.Communication.Hsi.Common
{
    using System;

    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Communication.Hsi.Interfaces;
    using Velledex.CCS.Communication.Interfaces;
    using Velledex.CCS.HsiServices.Interfaces;

    /// <summary>
    /// Converts a KVPList native message to the HSI specification for consumption by the HSI-WG.
    /// </summary>
    public class FfRequestBuilder : IMessageBuilder
    {
        #region Public methods

        /// <summary>
        /// Looked up for every composed request to find the device's settings.
        /// </summary>
        private readonly IDevicesCommSettings mDevicesCommSettings;

        /// <summary>
        /// Constructs a new instance of <see cref="FfRequestBuilder"/> class
        /// </summary>
        /// <param name="devicesCommSettings">The devices comm settings.</param>
        public FfRequestBuilder(IDevicesCommSettings devicesCommSettings)
        {
            if (devicesCommSettings == null)
            {
                throw new ArgumentNullException(nameof(devicesCommSettings));
            }

            this.mDevicesCommSettings = devicesCommSettings;
        }

        /// <summary>
        ///     Composes the request in chemstation format, used as input to HSI-WG.
        /// </summary>
        /// <param name="hsiRequest">Request wrapper object.  Contains specifier and result objects with handles.</param>
        /// <returns>Returns serial specific data object that can be used to send message to host.</returns>
        public HostSpecifierBase ComposeRequest(HsiRequestBase hsiRequest)
        {
            if (hsiRequest == null)
            {
                throw new ArgumentNullException(nameof(hsiRequest));
            }

            // If the request is not an FfHsiRequest, the cast gives null, and the private overload
            // then throws ArgumentNullException.
            return this.ComposeRequest(hsiRequest as FfHsiRequest);
        }

        #region Private methods

        private FfHostSpecifier ComposeRequest(FfHsiRequest ffHsiRequest)
        {
            FfHostSpecifier result;

            if (ffHsiRequest == null)
            {
                throw new ArgumentNullException(nameof(ffHsiRequest));
            }

            // Any failure in the settings lookup, including a missing "HostPath", is wrapped into
            // a RequestFailed StatusException with the original exception as its inner exception.
            try
            {
                // Settings are looked up per device, so each request carries the host path of its
                // own device.
                var commSettings = this.mDevicesCommSettings.GetCommSetting(ffHsiRequest.Specifier.Device);

                var hostPath = commSettings.Get<string>("HostPath");

                result = new FfHostSpecifier(
                    ffHsiRequest.Specifier.RequestData, commSettings, hostPath);
            }
            catch (Exception ex)
            {
                throw new StatusException(
                    new Status(StatusCodes.CommunicationManagerStatus.RequestFailed, StatusType.Error, false),
                    "Exception building FF host specifier.",
                    ex);
            }

            return result;
        }

        #endregion

        /// <summary>
        ///     Composes the request in chemstation format, used as input to HSI-WG.
        /// </summary>
        /// <param name="identifyRequest">Request wrapper object.  Contains specifier and result objects with handles.</param>
        /// <returns>Returns serial specific data object that can be used to send message to host.</returns>
        public HostSpecifierBase ComposeRequest(IdentifyRequest identifyRequest)
        {
            // Only Specifier is checked. A null identifyRequest itself throws
            // NullReferenceException here.
            if (identifyRequest.Specifier == null)
            {
                throw new ArgumentNullException($"{nameof(identifyRequest)}.Specifier");
            }

            return new FfIdentifyHostSpecifier(identifyRequest.Specifier);
        }

        /// <summary>
        ///     Decomposes (interprets result), from device (host) specific protocol to HSI format.
        /// </summary>
        /// <param name="hostSpecifier">Device specific protocol specifier result.</param>
        /// <returns>Returns result HSI format</returns>
        public ResponseBase DecomposeResponse(HostSpecifierBase hostSpecifier)
        {
            if (hostSpecifier == null)
            {
                throw new ArgumentNullException(nameof(hostSpecifier));
            }

            // Throws InvalidCastException for any other specifier type. The error class, code, add
            // code and response bytes are copied across unchanged.
            var ffSpecifier = (FfHostSpecifier)hostSpecifier;
            return new FfResponseData(ffSpecifier.ErrorClass, ffSpecifier.ErrorCode, ffSpecifier.AddCode, ffSpecifier.ResponseBytes);
        }

        /// <summary>
        ///     Decomposes (interprets result), from device (host) specific protocol to HSI format for identity request
        /// </summary>
        /// <param name="hostSpecifier">Device specific protocol specifier result.</param>
        /// <returns>Returns result HSI format</returns>
        public DeviceInformation FetchDeviceInformation(HostSpecifierBase hostSpecifier)
        {
            // There is no null check. A specifier of a different type fails the cast and throws.
            var identify = (FfIdentifyHostSpecifier)hostSpecifier;
            return new FfDeviceInformation(identify.ManufacturerId, identify.DeviceType, identify.DeviceRev, identify.DeviceId);
        }

        #endregion
    }
}
