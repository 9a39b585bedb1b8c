/*
 * Fixed description, host and port constants that name the comm server endpoint for any code that
 * reads them.
 */
namespace FFHsiInterface.Hsi.Common {
    public static class CommServerCommunicationData {
        public const string Description = "FF OPC-UA Comm Server";
        public const string IpAddress = "localhost";
        public const uint Port = 9557;
    }
}
