// Console start of the simulated Modbus devices (stand-in), for use from another process.
using System;
using System.Threading;

namespace ModbusDevice
{
    public static class Program
    {
        /// <summary>
        /// ModbusDevice rtu [comPort] [address...]   - pty pair, "Com&lt;n&gt;" linked in the working folder
        /// ModbusDevice tcp [port] [unit...]          - TCP server on 127.0.0.1
        /// Runs until Enter or end of input.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 0 || (args[0] != "rtu" && args[0] != "tcp"))
            {
                Console.Error.WriteLine("usage: ModbusDevice rtu [comPort] [address...] | tcp [port] [unit...]");
                return 2;
            }

            int number = args.Length > 1 ? int.Parse(args[1]) : 0;
            byte[] ids = new byte[Math.Max(1, args.Length - 2)];
            ids[0] = 1;
            for (int i = 2; i < args.Length; i++)
            {
                ids[i - 2] = byte.Parse(args[i]);
            }

            IDisposable device;
            if (args[0] == "rtu")
            {
                var rtu = new RtuDevice((byte)number);
                foreach (byte id in ids) rtu.Add(id);
                Console.WriteLine($"RTU slaves {string.Join(",", ids)} on Com{rtu.ComPort}");
                device = rtu;
            }
            else
            {
                var tcp = new TcpDevice(number);
                foreach (byte id in ids) tcp.Add(id);
                Console.WriteLine($"TCP units {string.Join(",", ids)} on 127.0.0.1:{tcp.Port}");
                device = tcp;
            }

            using (device)
            {
                Console.ReadLine();
            }
            return 0;
        }
    }
}
