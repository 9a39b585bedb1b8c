using System;
using System.IO;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;

namespace DeviceHost
{
    /// <summary>
    /// Starts the device stack as the host does, identifies the devices of the settings file and prints their
    /// manufacturer id, device type and revision, then shuts down. Exit code 0 when every device answered.
    /// With a command, runs that client job (HostCommands) on a device of the settings instead of the identify step.
    /// Usage: DeviceHost [settings file (*.xml), default DeviceHost.settings.xml beside the program]
    ///        [list|scan &lt;device&gt; | read &lt;device&gt; &lt;[block/]parameter&gt; | write &lt;device&gt; &lt;[block/]parameter&gt; &lt;value&gt; | method &lt;device&gt; &lt;method&gt;]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var hasSettings = args.Length > 0 && args[0].EndsWith(".xml", StringComparison.OrdinalIgnoreCase);
            var settings = DeviceHostSettings.Load(hasSettings ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.settings.xml"));
            var command = hasSettings ? args.Skip(1).ToArray() : args;
            var stack = new DeviceStack(settings);
            stack.Start();
            var failed = 0;
            try
            {
                if (command.Length > 0)
                {
                    return new HostCommands(stack, Console.In, Console.Out).Run(command);
                }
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
