/*
 * Runs the process as a .NET generic host that works as a Windows service, with the server worker
 * class as its hosted background service. Main blocks in Run until the host stops. Any exception
 * is traced, and the finally block then ends the process with exit code 0, including after a
 * failure.
 */
namespace MideTix
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Hosting;
    using Opc.Ua;
    using Opc.Ua.Server;


    public class Program
    {
        public static void Main(string[] args)
        {
            try
            {
                CreateHostBuilder(args)
                        .Build()
                        .Run();
            }
            catch (Exception ex)
            {
                Utils.Trace($"Main => Exception occured {ex.ToString()}", ex);
            }
            finally
            {
                Environment.Exit(0);
            }
        }

        private static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .ConfigureServices((hostContext, services) =>
                {
                    Utils.Trace($"Creating Service....");
                    // A Windows service starts with a system directory as its working directory,
                    // so without this line relative paths would resolve there instead of beside
                    // the executable.
                    Directory.SetCurrentDirectory(AppContext.BaseDirectory);
                    Utils.Trace("Current Directory - " + Directory.GetCurrentDirectory());

                    services.AddHostedService<VelledexModbusServer>();
                })
                .UseWindowsService();
    }
}
