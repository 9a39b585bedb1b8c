/*
 * Hosted worker that starts the OPC UA server once and shuts it down when the host stops.
 * ExecuteAsync initializes FdiOpcService and starts its application instance with a new
 * FdiStandardServer, keeping both in fields. StopAsync releases them standard server first, then
 * the application instance.
 */
namespace MideTix
{
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Hosting;
    using System;
    using Opc.Ua;
    using Opc.Ua.Server;
    using System.Threading;
    using System.Threading.Tasks;
    using Velledex.Modbus.Common;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;


    public class VelledexModbusServer : BackgroundService
    {
        private FdiStandardServer _FdiStandardServer;
        private FdiOpcService _OpcServer;
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            Utils.Trace("uOPCServerService::Starting Server:(+)");
            
            Utils.Trace("Service Created....");

            try
            {
                _OpcServer = new FdiOpcService();
                if (_OpcServer.InitializeInstance())
                {
                    // The standard server is stored in its field inside the Start call, so
                    // StopAsync can still clean it up if Start fails. If InitializeInstance
                    // returns false, nothing starts and the host keeps running idle.
                    _OpcServer.ApplicationInstance.Start(_FdiStandardServer = new FdiStandardServer()).Wait();
                }
            }
            catch (Exception ex)
            {
                Utils.Trace("uOPCServerService::ExecuteASync", new object[] { "Exception occured - " + ex.ToString() });
            }

            // Startup errors are only traced, so this delay always runs. A stop request during the
            // delay cancels it with a TaskCanceledException.
            await Task.Delay(100, stoppingToken);
            Utils.Trace("uOPCServerService::Starting Server:(-)");
        }


        public override async Task StopAsync(CancellationToken stoppingToken)
        {
            try
            {
                if (_FdiStandardServer != null)
                {
                    // Node manager shutdown comes before ServerStop and Dispose. Nulling the field
                    // makes a repeated StopAsync skip this block.
                    _FdiStandardServer.Disconnect();
                    _FdiStandardServer.ServerStop();
                    _FdiStandardServer.Dispose();
                    _FdiStandardServer = null;
                }

                if (_OpcServer != null)
                {
                    // The application instance is stopped and the service disposed only when
                    // InitializeInstance created the instance.
                    if (_OpcServer.ApplicationInstance != null)
                    {
                        _OpcServer.ApplicationInstance.Stop();
                        _OpcServer.Dispose();
                        _OpcServer = null;
                    }
                }

               
            }
            catch (Exception ex)
            {
                Utils.Trace("uOPCServerService::StopAsync", new object[] { "Exception occured - " + ex.ToString() });
            }
            finally
            {
               await Task.Delay(100, stoppingToken);
            }
        }
    }
}
