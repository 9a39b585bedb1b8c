namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Represents a node ids.
    /// </summary>
    public static class NodeIds
    {
        #region Parameter Set

        /// <summary>
        /// Represents a TCP activate channel node ID.
        /// </summary>
        public const string TCP_ACTIVATE_CHANNEL_NODE_ID = "7010";
        
        /// <summary>
        /// Represents a IP address node ID.
        /// </summary>
        public const string IP_ADDRESS_NODE_ID = "7012";

        /// <summary>
        /// Represents a server port node ID.
        /// </summary>
        public const string SERVER_PORT_NODE_ID = "7013";

        /// <summary>
        /// Represents a TCP connect timeout node ID.
        /// </summary>
        public const string TCP_CONNECT_TIMEOUT_NODE_ID = "7014";

        /// <summary>
        /// Represents a TCP request timeout node ID.
        /// </summary>
        public const string TCP_REQUEST_TIMEOUT_NODE_ID= "7015";

        /// <summary>
        /// Represents a TCP retry node ID.
        /// </summary>
        public const string TCP_RETRY_NODE_ID = "7016";

        /// <summary>
        /// Represents a TCP inter request delay node ID.
        /// </summary>
        public const string TCP_INTER_REQUEST_DELAY_NODE_ID = "7017";

        /// <summary>
        /// Represents a TCP TO RTU converter node ID.
        /// </summary>
        public const string TCP_TO_RTU_CONVERTER_NODE_ID = "7019";

        /// <summary>
        /// Represents a TCP scan start range node ID.
        /// </summary>
        public const string TCP_SCAN_START_RANGE_NODE_ID = "7030";

        /// <summary>
        /// Represents a TCP scan end range node ID.
        /// </summary>
        public const string TCP_SCAN_END_RANGE_NODE_ID = "7031";

        /// <summary>
        /// Represents a RTU activate channel node ID.
        /// </summary>
        public const string RTU_ACTIVATE_CHANNEL_NODE_ID = "7020";

        /// <summary>
        /// Represents a COM port node ID.
        /// </summary>
        public const string COM_PORT_NODE_ID = "7021";

        /// <summary>
        /// Represents a BaudRate node ID.
        /// </summary>
        public const string BAUD_RATE_NODE_ID = "7022";

        /// <summary>
        /// Represents a Parity node ID.
        /// </summary>
        public const string PARITY_NODE_ID = "7023";

        /// <summary>
        /// Represents a StopBits node ID.
        /// </summary>
        public const string STOP_BITS_NODE_ID = "7024";

        /// <summary>
        /// Represents a RTU connect timeout node ID.
        /// </summary>
        public const string RTU_CONNECT_TIMEOUT_NODE_ID = "7025";

        /// <summary>
        /// Represents a RTU request timeout node ID.
        /// </summary>
        public const string RTU_REQUEST_TIMEOUT_NODE_ID = "7026";

        /// <summary>
        /// Represents a RTU retry node ID.
        /// </summary>
        public const string RTU_RETRY_NODE_ID = "7027";

        /// <summary>
        /// Represents a RTU scan start range node ID.
        /// </summary>
        public const string RTU_SCAN_START_RANGE_NODE_ID = "7028";

        /// <summary>
        /// Represents a RTU scan end range node ID.
        /// </summary>
        public const string RTU_SCAN_END_RANGE_NODE_ID = "7029";

        #endregion

        #region Device Methods
        /// <summary>
        /// Represents a initialize method output argument node ID.
        /// </summary>
        public const string INITIALIZE_OUTPUT_ARG_NODE_ID = "76";

        /// <summary>
        /// Represents a reset method output argument node ID.
        /// </summary>
        public const string RESET_OUTPUT_ARG_NODE_ID = "78";

        /// <summary>
        /// Represents a connect method output argument node ID.
        /// </summary>
        public const string CONNECT_OUTPUT_ARG_NODE_ID = "445";

        /// <summary>
        /// Represents a disconnect method output argument node ID.
        /// </summary>
        public const string DISCONNECT_OUTPUT_ARG_NODE_ID = "442";

        /// <summary>
        /// Represents a scan method output argument node ID.
        /// </summary>
        public const string SCAN_OUTPUT_ARG_NODE_ID = "158";

        /// <summary>
        /// Represents a reset scan method output argument node ID.
        /// </summary>
        public const string RESET_SCAN_OUTPUT_ARG_NODE_ID = "160";

        /// <summary>
        /// Represents a transfer method output argument node ID.
        /// </summary>
        public const string TRANSFER_OUTPUT_ARG_NODE_ID = "448";

        /// <summary>
        /// Represents a set Address method output argument node ID.
        /// </summary>
        public const string SETADDRESS_OUTPUT_ARG_NODE_ID = "400";
        #endregion

        #region Namespaces

        /// <summary>
        /// Represents a FDI 7 namespace.
        /// </summary>
        public const string FDI7_NAMESPACE = "http://fdi-cooperation.com/OPCUA/FDI7/";

        /// <summary>
        /// Represents a DI namespace.
        /// </summary>
        public const string DI_NAMESPACE = "http://opcfoundation.org/UA/DI/";
        #endregion

        #region Modelling rules

        /// <summary>
        /// Represents a mandatory modelling rule ID.
        /// </summary>
        public const int MODELLING_RULE_MADATORY_ID = 78;

        /// <summary>
        /// Represents a optional modelling rule ID.
        /// </summary>
        public const int MODELLING_RULE_OPTIONAL_ID = 80;

        #endregion

        #region Node IDs

        /// <summary>
        /// Represents a sub device node ID.
        /// </summary>
        public const uint SUBDEVICE_NODE_ID = 20004;

        /// <summary>
        /// Represents a device info node ID.
        /// </summary>
        public const int DEVICE_INFO_NODE_ID = 20005;

        /// <summary>
        /// Represents a method set node ID.
        /// </summary>
        public const int METHODSET_NODE_ID = 20006;

        /// <summary>
        /// Represents a service provider node ID.
        /// </summary>
        public const int SERVICE_PROVIDER_NODE_ID = 20007;

        /// <summary>
        /// Represents a service provider method set node ID.
        /// </summary>
        public const int SERVICE_PROVIDER_METHODSET_NODE_ID = 20008;

        /// <summary>
        /// Represents a server communication Modbus service type node ID.
        /// </summary>
        public const int SERVER_COMMUNICATION_MODBUS_SERVICE_TYPE_NODE_ID = 1295;

        /// <summary>
        /// Represents a server communication Modbus device type node ID.
        /// </summary>
        public const int SERVER_COMMUNICATION_MODBUS_DEVICE_TYPE_NODE_ID = 830;

        /// <summary>
        /// Represents a Initialize method node ID.
        /// </summary>
        public const int INITIALIZE_NODE_ID = 75;

        /// <summary>
        /// Represents a reset method node ID.
        /// </summary>
        public const int RESET_NODE_ID = 77;

        /// <summary>
        /// Represents a scan method node ID.
        /// </summary>
        public const int SCAN_ID = 157;

        /// <summary>
        /// Represents a scan output argument node ID.
        /// </summary>
        public const int SCAN_OUTPUT_ARG_ID = 158;

        /// <summary>
        /// Represents a reset scan method node ID.
        /// </summary>
        public const int RESET_SCAN_ID = 159;

        /// <summary>
        /// Represents a reset scan output argument node ID.
        /// </summary>
        public const int RESET_SCAN_OUTPUT_ARG_ID = 160;

        /// <summary>
        /// Represents a disconnect method node ID.
        /// </summary>
        public const int DISCONNECT_ID = 2030;

        /// <summary>
        /// Represents a disconnect input argument node ID.
        /// </summary>
        public const int DISCONNECT_INPUTPUT_ARG_ID = 2031;

        /// <summary>
        /// Represents a disconnect output argument node ID.
        /// </summary>
        public const int DISCONNECT_OUTPUT_ARG_ID = 2032;

        /// <summary>
        /// Represents a connect method node ID.
        /// </summary>
        public const int CONNECT_ID = 2033;

        /// <summary>
        /// Represents a connect input argument node ID.
        /// </summary>
        public const int CONNECT_INPUTPUT_ARG_ID = 2034;

        /// <summary>
        /// Represents a connect output argument node ID.
        /// </summary>
        public const int CONNECT_OUTPUT_ARG_ID = 2035;

        /// <summary>
        /// Represents a transfer method node ID.
        /// </summary>
        public const int TRANSFER_ID = 2036;

        /// <summary>
        /// Represents a transfer input argument node ID.
        /// </summary>
        public const int TRANSFER_INPUTPUT_ARG_ID = 2037;

        /// <summary>
        /// Represents a transfer output argument node ID.
        /// </summary>
        public const int TRANSFER_OUTPUT_ARG_ID = 2038;

        #endregion
    }
}
