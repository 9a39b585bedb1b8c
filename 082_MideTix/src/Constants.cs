/*
 * String constants shared by the server: keys and names for its OPC UA parts, scan range keys,
 * channel name prefixes, and the certificate folder and common name that FdiOpcService uses to
 * find its own certificate. As compile-time constants, their values are embedded in each assembly
 * that is built against them.
 */
namespace MideTix
{
    public static class Constants
    {
        public const string SERVERURI       = "urn:localhost:ModbusCommServer";        
        public const string URINAME         = "localhost";
        public const string SERVICE_ERROR   = "ServiceError";
        public const string TOPOLOGY_SCAN_RESULT = "TopologyScanResult";
        public const string RESPONSE_DATA = "ResponseData";
        public const string RESPONSE_CODE = "RESPONSE_CODE";
        public const string OLD_POLL_ADDRESS = "OldPollAddress";
        public const string NEW_POLL_ADDRESS = "NewPollAddress";
        public const string COMMUNICATION_RELATION_ID = "CommunicationRelationId";
        public const string LONG_ADDRESS = "LongAddress";
        public const string COMMAND = "Command";
        public const string REQUEST = "Request";
        public const string REPLY = "Reply";
        public const string METHODSET = "MethodSet";
        public const string SERVICE_PROVIDER = "ServiceProvider";
        public const string RESET_SCAN = "ResetScan";
        public const string SCAN = "Scan";
        public const string SET_ADDRESS = "SetAddress";
        public const string CONNECT = "Connect";
        public const string DISCONNECT = "Disconnect";
        public const string TRANSFER = "Transfer";
        public const string PARAMETER_SET = "ParameterSet";
        public const string SERIAL_NUMBER = "SerialNumber";
        public const string MASTER_TYPE = "MasterType";
        public const string PREAMBLE_COUNT = "PreambleCount";

        public const string SCAN_START_RANGE = "ScanRangeStart";
        public const string SCAN_END_RANGE = "ScanRangeEnd";

        //To SearchPG2022 DLL Channel Names
        public const string TCP_CHANNEL_NAME_PREFIX = "MBTCPChannel ";
        /// <summary>
        /// Both prefixes end with a space, and that space is part of the value in any comparison or
        /// concatenation.
        /// </summary>
        public const string RTU_CHANNEL_NAME_PREFIX = "MBRTUChannel ";

        /// <summary>
        /// Starts with a backslash because GetLocalCertificate and GetServerTrustedPath append it
        /// directly to the common application data folder (for example C:\ProgramData followed by
        /// this value) without Path.Combine.
        /// </summary>
        public const string SERVER_CERT_TRUSTED_PATH = @"\Velledex\Modbus FDI Comm Server\CertificateStores\TrustedCertificates\certs";
        /// <summary>
        /// GetLocalCertificate compares this for exact, case-sensitive equality with the common
        /// name it parses from each certificate subject.
        /// </summary>
        public const string SERVER_CERT_NAME = "ModbusCommServer";
    }
}
