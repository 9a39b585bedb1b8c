using Opc.Ua;
using System.CodeDom.Compiler;

namespace SOLRELIO.OpcUa.Server
{
    /// <summary>
    /// A class that declares constants for all Variables in the Model.
    /// </summary>   
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static class Variables
    {
        #region Variables Identifiers
        /// <summary>
        /// The identifier for the ConnectDeviceMethodType_InputArguments Variable.
        /// </summary>
        public const uint ConnectDeviceMethodType_InputArguments = 3;

        /// <summary>
        /// The identifier for the DisconnectMethodType_InputArguments Variable.
        /// </summary>
        public const uint DisconnectMethodType_InputArguments = 274;

        /// <summary>
        /// The identifier for the DisconnectMethodType_OutputArguments Variable.
        /// </summary>
        public const uint DisconnectMethodType_OutputArguments = 275;

        /// <summary>
        /// The identifier for the NetworkType_InitializeDevices_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_InitializeDevices_InputArguments = 378;

        /// <summary>
        /// The identifier for the NetworkType_InitializeDevices_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_InitializeDevices_OutputArguments = 379;

        /// <summary>
        /// The identifier for the NetworkType_ConnectDevice_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_ConnectDevice_InputArguments = 279;

        /// <summary>
        /// The identifier for the NetworkType_ConnectDevice_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_ConnectDevice_OutputArguments = 280;

        /// <summary>
        /// The identifier for the NetworkType_Disconnect_InputArguments Variable.
        /// </summary>
        public const uint NetworkType_Disconnect_InputArguments = 307;

        /// <summary>
        /// The identifier for the NetworkType_Disconnect_OutputArguments Variable.
        /// </summary>
        public const uint NetworkType_Disconnect_OutputArguments = 308;

        /// <summary>
        /// The identifier for the SystemFolderType_Network_ConnectDevice_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_ConnectDevice_InputArguments = 346;

        /// <summary>
        /// The identifier for the SystemFolderType_Network_Disconnect_InputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_Disconnect_InputArguments = 374;

        /// <summary>
        /// The identifier for the SystemFolderType_Network_Disconnect_OutputArguments Variable.
        /// </summary>
        public const uint SystemFolderType_Network_Disconnect_OutputArguments = 375;

        #endregion
    }

}
