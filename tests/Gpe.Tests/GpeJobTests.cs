using System.Collections.Generic;
using System.Linq;
using MideTix.Tests;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.GenericHsiCOMM;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Interfaces;
using Xunit;

namespace Gpe.Tests
{
    /// <summary>
    /// The GPE channel's browse as DeviceHost's stack creates the channel, against a running Modbus service of its own:
    /// the hierarchy's shutdown resets the service (FDI Reset), which would cut the transfers of other tests.
    /// </summary>
    [Collection("GPE service")]
    public class GpeHierarchyTests : IClassFixture<GpeStack>
    {
        private readonly GpeStack _gpe;

        public GpeHierarchyTests(GpeStack gpe)
        {
            _gpe = gpe;
        }

        /// <summary>A Modbus holding register read ("function 3") of two registers, answered as two unsigned 16-bit values.</summary>
        internal static GpeRequestData ReadHoldingRegisters(int address, int count) =>
            new GpeRequestData($"FUNCTION=\"3\" READ_ADDRESS=\"{address}\" READ_COUNT=\"{count}\"", new List<ParameterTypeAndSize>(),
                Enumerable.Range(0, count).Select(i => new ParameterTypeAndSize(VariableTypeEnum.UnsignedInteger, 2)).ToList(), new byte[0], 60000);

        [Fact]
        public void HierarchyListsTheDevicesOfTheTcpAndRtuChannels()
        {
            var comm = _gpe.Stack.CommunicationBootstrapper.HsiInstanceFactory.CreateHsiComm(
                new SendRequestSpecifier(new SystemId("2:MBTCPChannel 1-sim"), ReadHoldingRegisters(0, 1), GpeStack.Context));
            Assert.IsType<TaskBasedGpeHsiComm>(comm);

            var hierarchy = new GpeHsiHierarchy(_gpe.Stack.Logger, _gpe.Configuration);
            try
            {
                HierarchyItem root = GpeStack.Until(hierarchy.GetHierarchy, h => h.Children.Count() == 2);
                Assert.Equal(new[] { "2:MBRTUChannel 1-line", "2:MBTCPChannel 1-sim" }, root.Children.Select(c => c.HostPath).OrderBy(p => p));
                Assert.All(root.Children.Cast<IdentifiedDeviceHierarchyItem>(), device =>
                {
                    Assert.Equal("2", device.Name);
                    var information = (ModbusDeviceInformation)device.DeviceInformation;
                    Assert.Equal("Velledex Sim", information.Manufacturer);
                    Assert.Equal((ushort)2, information.DeviceRevision);
                });
            }
            finally
            {
                hierarchy.Shutdown();
            }
        }
    }

    /// <summary>Requests through the communication manager as DeviceHost's stack creates the channel.</summary>
    [Collection("GPE service")]
    public class GpeSendTests : IClassFixture<GpeStack>
    {
        private readonly GpeStack _gpe;

        public GpeSendTests(GpeStack gpe)
        {
            _gpe = gpe;
        }

        [Fact]
        public void HoldingRegisterReadReturnsTheDeviceRegisters()
        {
            _gpe.Service.Slave.HoldingRegisters[10] = 0x1234;
            _gpe.Service.Slave.HoldingRegisters[11] = 0xABCD;

            var result = _gpe.Send(new SendRequestSpecifier(new SystemId("2:MBTCPChannel 1-sim"), GpeHierarchyTests.ReadHoldingRegisters(10, 2), GpeStack.Context));

            Assert.True(result.Status.IsSuccessful, "status " + result.Status.StatusData);
            Assert.Equal(new byte[] { 0x12, 0x34, 0xAB, 0xCD }, result.Response.ResponseData);
        }

        [Fact]
        public void ReadFromAnAddressNobodyAnswers_EndsWithTheFailureStatus()
        {
            var result = _gpe.Send(new SendRequestSpecifier(new SystemId("3:MBTCPChannel 1-sim"), GpeHierarchyTests.ReadHoldingRegisters(10, 1), GpeStack.Context));

            Assert.False(result.Status.IsSuccessful);
            Assert.Null(result.Response);
            Assert.Equal(TransferServiceErrorCode.WrongModeForRequest, result.Status.StatusData);
        }

        /// <summary>
        /// The device answers a read past its registers with Modbus exception 2 (illegal data address): the service
        /// reports it as the response code with no service error, and the channel completes the request as
        /// successful with that code in the response and no data.
        /// </summary>
        [Fact]
        public void ReadPastTheDeviceRegisters_CompletesWithTheModbusExceptionAsResponseCode()
        {
            var result = _gpe.Send(new SendRequestSpecifier(new SystemId("2:MBTCPChannel 1-sim"), GpeHierarchyTests.ReadHoldingRegisters(5000, 1), GpeStack.Context));

            Assert.Equal(StatusCodes.CommunicationManagerStatus.Success, result.Status.StatusData);
            var response = (GpeResponseData)result.Response;
            Assert.Equal(2u, response.ResponseCode);
            Assert.Null(response.ResponseData);
        }

        /// <summary>
        /// A channel that has not been initialized refuses the request and completes it with CommNotInitialized, so
        /// whoever waits on its async result is released.
        /// </summary>
        [Fact]
        public void ASendQueuedBeforeInitialize_CompletesWithCommNotInitialized()
        {
            var comm = new GpeHsiProvider(null, _gpe.Stack.Logger).Create(_gpe.Configuration);
            var pending = new AsyncResult<SendRequestResult>(_ => { }, null);

            comm.QueueSendRequest(new SendRequestSpecifier(new SystemId("2:MBTCPChannel 1-sim"), GpeHierarchyTests.ReadHoldingRegisters(10, 1), GpeStack.Context), pending);

            Assert.True(pending.AsyncWaitHandle.WaitOne(GpeStack.Timeout), "the send did not complete");
            Assert.Equal(StatusCodes.CommunicationManagerStatus.CommNotInitialized, pending.EndInvoke().Status.StatusData);
        }
    }
}
