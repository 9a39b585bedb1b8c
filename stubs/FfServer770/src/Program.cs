// Console start of the local FF server stand-in (770 server with its simulated H1 segment), for use from another process.
using System;

namespace FfServer770
{
    public static class Program
    {
        /// <summary>
        /// FfServer770 [port]: serves the sample segment on 127.0.0.1 (default port 37770, the managed library's default
        /// when FF770_PORT is not set). Runs until Enter or end of input.
        /// </summary>
        public static int Main(string[] args)
        {
            using (var server = Ff770Server.WithSampleSegment(args.Length > 0 ? int.Parse(args[0]) : Ff770Server.DefaultPort))
            {
                server.Start();
                Console.WriteLine("770 server on 127.0.0.1:{0}, segment {1}:", server.Port, Ff770Server.SegmentName);
                foreach (var device in server.Devices)
                {
                    Console.WriteLine("  {0} at 0x{1:X2}: {2}", device.Tag, device.Address, device.DeviceId);
                }
                Console.ReadLine();
            }
            return 0;
        }
    }
}
