using System;
using System.IO;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;

namespace DeviceHost
{
    /// <summary>
    /// Starts the device stack as the host does, identifies the devices of the settings file and prints their
    /// manufacturer id, device type and revision, then shuts down. Exit code 0 when every device answered.
    /// Usage: DeviceHost [settings file, default DeviceHost.settings.xml beside the program]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var settings = DeviceHostSettings.Load(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.settings.xml"));
            var stack = new DeviceStack(settings);
            stack.Start();
            var failed = 0;
            try
            {
                var manager = stack.CommunicationBootstrapper.CommunicationManager;
                var context = new CallContext(new UserContext("DeviceHost"), "en", 0, "identify");
                foreach (var device in settings.Devices)
                {
                    var spec = new IdentifyDeviceSpecifier(new HsiSid(device.HsiSid), device.Settings.Get<string>("HostPath"), context);
                    var pending = manager.BeginIdentifyDevice(spec, _ => { }, null);
                    var result = pending.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30)) ? manager.EndIdentifyDevice(pending) : null;
                    var info = result?.DeviceInformation;
                    if (result == null || !result.Status.IsSuccessful || info == null)
                    {
                        failed++;
                        Console.WriteLine("{0}: not identified ({1})", device.Id, result == null ? "no answer" : result.Status.StatusData);
                        continue;
                    }
                    Console.WriteLine("{0}: manufacturer id 0x{1:X6}, device type 0x{2:X4}, revision {3}", device.Id,
                        info.ManufacturerCode, info.DeviceTypeCode, (info as FfDeviceInformation)?.DeviceRevision.ToString() ?? (info as HartDeviceInformationV5)?.DeviceSpecificCommandRevision.ToString() ?? "-");
                }
            }
            finally
            {
                stack.Shutdown();
            }
            return failed == 0 ? 0 : 1;
        }
    }
}
