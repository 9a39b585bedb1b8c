using System;
using Opc.Ua;
using System.CodeDom.Compiler;

namespace SOLRELIO.OpcUa.Server
{
    /// <summary>
    /// A class that declares constants for all Methods in the Model.
    /// </summary>

    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static class Methods
    {
        #region Method Identifiers
        /// <summary>
        /// The identifier for the InitializeDevicesMethodType Method.
        /// </summary>
        public const uint InitializeDevicesMethodType = 376;

        /// <summary>
        /// The identifier for the ConnectDeviceMethodType Method.
        /// </summary>
        public const uint ConnectDeviceMethodType = 2;

        /// <summary>
        /// The identifier for the PredictDataMethodType Method.
        /// </summary>
        public const uint PredictDataMethodType = 3;

        /// <summary>
        /// The identifier for the DisconnectMethodType Method.
        /// </summary>
        public const uint DisconnectMethodType = 273;

        /// <summary>
        /// The identifier for the NetworkType_InitializeDevices Method.
        /// </summary>
        public const uint NetworkType_InitializeDevices = 377;

        /// <summary>
        /// The identifier for the NetworkType_ConnectDevice Method.
        /// </summary>
        public const uint NetworkType_ConnectDevice = 278;

        /// <summary>
        /// The identifier for the NetworkType_Disconnect Method.
        /// </summary>
        public const uint NetworkType_Disconnect = 306;

        /// <summary>
        /// The identifier for the SystemFolderType_Network_InitializeDevices Method.
        /// </summary>
        public const uint SystemFolderType_Network_InitializeDevices = 380;

        /// <summary>
        /// The identifier for the SystemFolderType_Network_ConnectDevice Method.
        /// </summary>
        public const uint SystemFolderType_Network_ConnectDevice = 345;

        /// <summary>
        /// The identifier for the SystemFolderType_Network_Disconnect Method.
        /// </summary>
        public const uint SystemFolderType_Network_Disconnect = 373;
        #endregion
    }
    #region ConnectDevice and Disconnect Method Call Delegates
    /// <summary>
    /// The signature of the methods that implement the ConnectDevice method.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="method">The method.</param>
    /// <param name="objectId">The object id.</param>
    /// <param name="connectionId">connectionId</param>
    public delegate ServiceResult ConnectDeviceMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        string connectionId);

    /// <summary>
    /// The signature of the methods that implement the Disconnect method.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="method">The method.</param>
    /// <param name="objectId">The object id.</param>
    /// <param name="deviceID">deviceID</param>
    /// <param name="resultValue">resultValue</param>
    public delegate ServiceResult DisconnectMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        string deviceID,
        ref string resultValue);
    #endregion
    #region PredictDataMethodStateMethodCall Delegate
    /// <summary>
    /// The signature of the methods that implement the PredictData method.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="method">The method.</param>
    /// <param name="objectId">The object id.</param>
    /// <param name="connectionId">connectionId</param>
    public delegate ServiceResult PredictDataMethodStateMethodCallHandler(
        ISystemContext context,
        MethodState method,
        NodeId objectId,
        string connectionId);

    #endregion
}
