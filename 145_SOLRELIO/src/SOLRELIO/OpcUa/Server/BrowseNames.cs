namespace SOLRELIO.OpcUa.Server
{
    #region BrowseNames Class
    /// <summary>
    /// A class that declares constants for all BrowseNames defined in the Model Design.
    /// </summary>
    public static class BrowseNames
    {
        /// <summary>
        /// The BrowseName for the ConnectDeviceMethodType component.
        /// </summary>
        public const string ConnectDevice = "ConnectDevice";

        /// <summary>
        /// The BrowseName for the ConnectDeviceMethodType component.
        /// </summary>
        public const string ConnectDeviceMethodType = "ConnectDeviceMethodType";

        /// <summary>
        /// The BrowseName for the Devices component.
        /// </summary>
        public const string Devices = "Devices";

        /// <summary>
        /// The BrowseName for the Disconnect component.
        /// </summary>
        public const string Disconnect = "Disconnect";

        /// <summary>
        /// The BrowseName for the DisconnectMethodType component.
        /// </summary>
        public const string DisconnectMethodType = "DisconnectMethodType";

        /// <summary>
        /// The BrowseName for the InitializeDevices component.
        /// </summary>
        public const string InitializeDevices = "InitializeDevices";

        /// <summary>
        /// The BrowseName for the InitializeDevicesMethodType component.
        /// </summary>
        public const string InitializeDevicesMethodType = "InitializeDevicesMethodType";

        /// <summary>
        /// The BrowseName for the Network component.
        /// </summary>
        public const string Network = "Network";

        /// <summary>
        /// The BrowseName for the DeviceConnect component.
        /// </summary>
        public const string NetworkType = "DeviceConnect";

        /// <summary>
        /// The BrowseName for the ParameterType component.
        /// </summary>
        public const string ParameterType = "ParameterType";

        /// <summary>
        /// The BrowseName for the System component.
        /// </summary>
        public const string SystemFolderType = "System";

        /// <summary>
        /// The BrowseName for the TransmitterType component.
        /// </summary>
        public const string TransmitterType = "TransmitterType";
    }
    #endregion
}
