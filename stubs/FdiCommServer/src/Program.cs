// Console start of the FDI Communication Server stand-in.
using System;
using System.IO;

namespace FdiCommServer
{
    public static class Program
    {
        /// <summary>
        /// FdiCommServer [port] [certificate folder]: serves opc.tcp://localhost:[port]/FDICommunicationServer (port 4840,
        /// certificates in "pki" beside the program by default) until Enter or end of input.
        /// </summary>
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : FdiCommServerHost.DefaultPort;
            string certificates = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pki");
            using (var host = new FdiCommServerHost(port, certificates))
            {
                host.Start();
                Console.WriteLine("FDI Communication Server on {0}: {1} (PROFIBUS station {2}), {3} (FF H1 node {4}, {5})", host.EndpointUrl,
                    host.ProfibusLine.Name, host.ProfibusDevice.Address, host.FfH1Segment.Name, host.FfDevice.Address, host.FfDevice.PdTag);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
