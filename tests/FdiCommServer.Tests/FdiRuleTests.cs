/*
 * Checks the rules the FDI channel's jobs depend on: device service errors, writes, lost
 * communication relations, unanswered transfers, and host paths with no device. The tests share
 * one FdiStack through the class fixture, so the tag written here stays on the FF device for later
 * tests in the class. Each request goes through FdiStack's Send or Identify helper, and its status
 * and response are compared with the server's device state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velledex.CCS.Communication.Hsi.FDICommServer.Fdi;
using Velledex.CCS.Communication.Interfaces;
using Xunit;

namespace FdiCommServer.Tests
{
    /// <summary>
    /// Rules the FDI channel's jobs rest on: service errors of the devices, writes, lost communication relations,
    /// unanswered transfers and host paths no device has.
    /// </summary>
    public class FdiRuleTests : IClassFixture<FdiStackFixture>
    {
        private readonly FdiStack _fdi;

        public FdiRuleTests(FdiStackFixture fixture)
        {
            _fdi = fixture.Stack;
        }

        [Fact]
        public void Transfer_DeviceServiceErrorsEndTheRequestAndWritesChangeTheDeviceState()
        {
            // The device refuses writes to this record, so the request ends with the service error
            // code rather than a channel status.
            var readOnly = _fdi.Send(FdiStack.ProfibusDevice, new ProfibusPaRequestData("WRITE", 1, 26, new byte[5], 4));
            var unknown = _fdi.Send(FdiStack.FfDevice, new FfReadParamRequest(256 + 44, 0, 4));
            // The tag is padded with spaces to 32 ASCII bytes before writing.
            byte[] tag = Encoding.ASCII.GetBytes("FT-401 ON LINE 7".PadRight(32));
            var written = _fdi.Send(FdiStack.FfDevice, new FfWriteParamRequest(256 + 2, 0, tag, 3));
            // Reading back through the channel shows the write is visible both to the server's
            // device and to a later request.
            var readBack = _fdi.Send(FdiStack.FfDevice, new FfReadParamRequest(256 + 2, 0, 4));

            Assert.False(readOnly.Status.IsSuccessful);
            Assert.Equal((int)TransferServiceErrorCode.DataNeverWritable, readOnly.Status.StatusData);
            Assert.False(unknown.Status.IsSuccessful);
            Assert.Equal((int)TransferServiceErrorCode.ParameterCheck, unknown.Status.StatusData);
            Assert.True(written.Status.IsSuccessful);
            Assert.Equal(tag, _fdi.Server.FfDevice.GetParameter("RESOURCE_1", 2));
            Assert.Equal(tag, readBack.Response.ResponseData);
        }

        [Fact]
        public void MultiViewRead_EndedByAFailingView_LeavesNoViewBytesForTheNextMultiViewRead()
        {
            var resourceView = new FfReadParamRequest(256 + 1, 0, 4);
            var missingView = new FfReadParamRequest(256 + 2, 0, 4);
            var inputView = new FfReadParamRequest(400 + 1, 0, 4);

            // The first multi-read is ended by its failing view; the second must carry only the
            // bytes of its own views, in request order.
            var failed = _fdi.Send(FdiStack.FfDevice, new FfReadMultiParamsRequest(new List<FfReadParamRequest> { resourceView, missingView }, 4));
            var read = _fdi.Send(FdiStack.FfDevice, new FfReadMultiParamsRequest(new List<FfReadParamRequest> { inputView, resourceView }, 4));

            Assert.Equal((int)TransferServiceErrorCode.InvalidIndexSubIndexArg, failed.Status.StatusData);
            Assert.True(read.Status.IsSuccessful);
            Assert.Equal(new byte[] { 0x00, 0x05, 0x10, 0x10, 0x19, 0x10, 0x80, 0x42, 0x48, 0x00, 0x00, 0x00, 0x01 }, read.Response.ResponseData);
        }

        [Fact]
        public void LostCommunicationRelation_IsConnectedAgainAndTheTransferRepeated()
        {
            var read = new ProfibusPaRequestData("READ", 0, 24, new byte[0], 4);
            Assert.True(_fdi.Send(FdiStack.ProfibusDevice, read).Status.IsSuccessful);

            // All communication relations on the line are dropped; the next send has to connect
            // again and repeat the transfer, and the caller still sees Ok.
            _fdi.Server.ProfibusLine.DropRelations();
            var again = _fdi.Send(FdiStack.ProfibusDevice, read);

            Assert.Equal(StatusCodes.CommunicationManagerStatus.Ok, again.Status.StatusData);
            Assert.Equal(_fdi.Server.ProfibusDevice.GetRecord(0, 24), again.Response.ResponseData);
        }

        [Fact]
        public void UnansweredTransfer_EndsWithCommunicationTimeoutAndLaterRequestsAreServed()
        {
            var device = _fdi.Server.ProfibusDevice;
            // The held device never answers this request, so it ends with CommunicationTimeout.
            device.Hold();
            try
            {
                var late = _fdi.Send(FdiStack.ProfibusDevice, new ProfibusPaRequestData("READ", 0, 18, new byte[0], 4, 1500));

                Assert.False(late.Status.IsSuccessful);
                Assert.Equal(StatusCodes.CommunicationManagerStatus.CommunicationTimeout, late.Status.StatusData);
            }
            finally
            {
                // Release runs in finally, so the device answers again even when an assertion
                // fails.
                device.Release();
            }

            // A request sent after the timed-out one is served and returns the device's current
            // record.
            var next = _fdi.Send(FdiStack.ProfibusDevice, new ProfibusPaRequestData("READ", 0, 18, new byte[0], 4));
            Assert.Equal(device.GetRecord(0, 18), next.Response.ResponseData);
        }

        [Fact]
        public void IdentifyOfAHostPathNoDeviceHas_EndsWithCommunicationError()
        {
            // The host path names no device the server scanned on the PROFIBUS line, so identify
            // fails with CommunicationError and returns no device information.
            var result = _fdi.Identify("9, 26, ProfibusLine1, PROFIBUSDeviceType");

            Assert.False(result.Status.IsSuccessful);
            Assert.Equal(StatusCodes.CommunicationManagerStatus.CommunicationError, result.Status.StatusData);
            Assert.Null(result.DeviceInformation);
        }
    }
}
