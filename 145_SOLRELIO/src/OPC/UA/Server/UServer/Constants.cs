/*
 * Names the discovery server certificate file and the two relative folders, under the common
 * application data folder, where that file is looked for.
 */
namespace Opc.Ua.Server.uServer
{
    /// <summary>
    /// Defined OPC UA Constants.
    /// </summary>
    public class Constants
    {
        public const string OPC_LDS_CERT = "ualdscert.der";
        public const string OPC_LDS_PKI_OWN_CERTPATH = @"\OPC Foundation\UA\pki\own\certs";
        public const string OPC_LDS_DISPKI_OWN_CERTPATH = @"\OPC Foundation\UA\Discovery\pki\own\certs";
    }
}
