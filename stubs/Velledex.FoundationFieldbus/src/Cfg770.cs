// Stand-in for Velledex.FoundationFieldbus (the maker's managed FF library): the 770 server's configuration.
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;

namespace Velledex.FoundationFieldbus
{
    /// <summary>
    /// Where the local FF server (770 server) listens, and whether it runs.
    /// </summary>
    public static class Cfg770
    {
        /// <summary>Port used when FF770_PORT is not set; the server stand-in uses the same.</summary>
        internal const int DefaultPort = 37770;

        /// <summary>The server's loopback port: the FF770_PORT environment variable, read on each call, else 37770.</summary>
        internal static int ServerPort
        {
            get
            {
                int port;
                var text = Environment.GetEnvironmentVariable("FF770_PORT");
                return int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out port) && port > 0 && port < 65536 ? port : DefaultPort;
            }
        }

        /// <summary>
        /// True when the 770 server accepts a connection on this machine and answers a ping.
        /// </summary>
        public static bool Is770ServerRunning()
        {
            try
            {
                using (var link = ServerLink.Connect(ServerPort, 2000))
                {
                    return link.Request("PING") == "PONG";
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is TimeoutException)
            {
                return false;
            }
        }
    }
}
