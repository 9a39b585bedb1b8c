/*
 * End-to-end test of a Modbus device reached through DeviceStack. It seeds the simulated slave's
 * holding registers and reads the setpoint through a configuration manager. It then writes a new
 * value into the edit workspace, commits it, and checks both the raw registers and a fresh read.
 * The ServiceProcess starts first and the stack second; Dispose shuts them down in the opposite
 * order and removes the temp folder that holds logs and certificates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DeviceHost;
using MideTix.Tests;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Xunit;

namespace FfGpeConfiguration.Tests
{
    /// <summary>
    /// A Modbus device reached through the GPE channel (025-027) and the Modbus OPC UA service (082) on the endpoint the
    /// channel names, configured through DeviceHost's stack: 040's GpeRule, GpeRequestHandler and WriteCommandHandler on
    /// the commands of gpe_device.desc, against the simulated Modbus TCP device (unit 2) of stubs/ModbusDevice.
    /// </summary>
    [Collection("Device stack")]
    public sealed class GpeConfigurationTests : IDisposable
    {
        private const uint Setpoint = 0x4101, OperatingMode = 0x4102;
        private const string Device = "2:MBTCPChannel 1-sim";

        /// <summary>
        /// A folder unique to each test instance, so separate runs do not share logs or
        /// certificates.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "FfGpeConfiguration.Tests-" + Guid.NewGuid().ToString("N"));
        private readonly ServiceProcess _service;
        private readonly DeviceStack _stack;

        public GpeConfigurationTests()
        {
            // If anything after the service starts throws, the constructor disposes the service
            // itself, because a failed constructor leaves no instance for Dispose to run on.
            _service = new ServiceProcess(configuredEndpoint: true);
            try
            {
                Directory.CreateDirectory(_dir);
                var settings = DeviceHostSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Gpe.settings.xml"));
                settings.LogFolder = _dir;
                // The first HSI entry's certificate directory is moved into the temp folder, so
                // Dispose deletes it with the logs.
                settings.Hsis[0].Values["CommServer.CertificateDir"] = Path.Combine(_dir, "pki");
                _stack = new DeviceStack(settings);
                _stack.Start();
            }
            catch
            {
                _service.Dispose();
                throw;
            }
        }

        private static IdedValueItemReferenceIdentifier Variable(uint itemId)
        {
            var key = new CompoundKey(new List<ReferenceIdentifierElement> { new ReferenceIdentifierElement(ItemTypeEnum.Variable, itemId) });
            return new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, key, key);
        }

        [Fact]
        public void ReadWrite_HoldingRegisterVariables_ReachTheModbusDevice()
        {
            var registers = _service.Slave.HoldingRegisters;
            // Registers 10 and 11 hold 12.5f (0x41480000), high word first; register 12 holds the
            // operating mode, 2.
            registers[10] = 0x4148; registers[11] = 0x0000;   // 12.5
            registers[12] = 2;

            var created = _stack.ConfigurationFactory.CreateConfiguration(new CreateConfigurationSpecifier(new DeviceOnlineView(new SystemId(Device)), StackFixture.NewContext(), new ActionConfigureCallback(), null));
            Assert.True(created.Status.IsSuccessful, Text(created.Status));
            var manager = created.ConfigurationManager;
            try
            {
                var read = Get(manager, Setpoint);
                Assert.True(read.Status.IsSuccessful, Text(read.Status));
                Assert.Equal(12.5f, Convert.ToSingle(read.Value.Data));

                // The new value goes into the edit workspace only; nothing reaches the device
                // until the commit below.
                Assert.True(StackFixture.Call((cb, s) => manager.BeginSetValue(new SetValueSpecifier(Variable(Setpoint), 80.25f, manager.GetWorkspaceHandle(WorkspaceId.Edit), StackFixture.NewContext()), cb, s), manager.EndSetValue).Status.IsSuccessful);
                var commit = StackFixture.Call((cb, s) => manager.BeginCommitChanges(new CommitChangesSpecifier(StackFixture.NewContext()), cb, s), manager.EndCommitChanges);
                // On failure the message lists each variable's commit status and communication
                // response.
                Assert.True(commit.Status.IsSuccessful, Text(commit.Status) + string.Join("; ", System.Linq.Enumerable.Select(commit.CommitVariableResults, r => Text(r.Status) + " " + r.CommunicationResponse)));

                // function 16 wrote the setpoint's two registers and the operating mode register as the workspace holds it
                Assert.Equal(new ushort[] { 0x42A0, 0x8000, 2 }, new[] { registers[10], registers[11], registers[12] });
                Assert.Equal(80.25f, Convert.ToSingle(Get(manager, Setpoint).Value.Data));
                Assert.Equal(2u, Convert.ToUInt32(Get(manager, OperatingMode).Value.Data));
            }
            finally
            {
                (manager as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// Formats a status with its inner statuses recursively, e.g. "A(B(), C())". Null inner
        /// statuses give empty parentheses.
        /// </summary>
        private static string Text(Velledex.CCS.Common.Status.Status status) =>
            status.StatusData + "(" + string.Join(", ", System.Linq.Enumerable.Select(status.InnerStatuses ?? new Velledex.CCS.Common.Status.Status[0], Text)) + ")";

        /// <summary>
        /// Reads from the device workspace rather than the edit workspace, so an uncommitted edit
        /// does not show here.
        /// </summary>
        private static GetValueResult Get(IConfigurationManager manager, uint itemId) =>
            StackFixture.Call((cb, s) => manager.BeginGetValue(new GetValueSpecifier(Variable(itemId), manager.GetWorkspaceHandle(WorkspaceId.Device), StackFixture.NewContext()), cb, s), manager.EndGetValue);

        public void Dispose()
        {
            try
            {
                // The service is disposed in finally, so a failing shutdown still stops it. An
                // IOException while deleting the folder leaves the folder behind instead of
                // failing the test.
                _stack.Shutdown();
            }
            finally
            {
                _service.Dispose();
                try
                {
                    Directory.Delete(_dir, true);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
