using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Xunit;

namespace Communication.Tests
{
    /// <summary>
    /// Jobs of the communication layer through CommunicationManagerBootstrapper as DeviceHost creates it, on a
    /// task-based HSI of the tests or on no HSI.
    /// </summary>
    public class CommunicationJobTests
    {
        internal static HartRequestData Request(byte marker) => new HartRequestData(3, new[] { marker }, 1);

        [Fact]
        public void SendToDeviceTheResolverNamesNoHsiFor_EndsWithHsiNotFound()
        {
            using (var stack = new TestStack(TestStack.EmptySettings()))
            {
                var result = stack.Send(new SendRequestSpecifier(new SystemId("NO-HSI-1"), Request(1), TestStack.Context("operator")));

                Assert.Equal(StatusCodes.CommunicationManagerStatus.HsiNotFound, result.Status.StatusData);
                Assert.False(result.Status.IsSuccessful);
                Assert.Equal("NO-HSI-1", result.Device.Sid);
            }
        }

        [Fact]
        public void CancelOfQueuedRequest_CompletesItAsCancelledAndItNeverReachesTheDevice()
        {
            TaskBasedTestHsiProvider provider = null;
            var settings = TestStack.EmptySettings();
            settings.Hsis.Add(TestStack.Hsi("TB-1", typeof(TaskBasedTestHsiProvider), "DEV-A"));
            using (var stack = new TestStack(settings, s => new IHsiProvider[] { provider = new TaskBasedTestHsiProvider(s) }))
            {
                var device = new SystemId("DEV-A");
                var context = TestStack.Context("operator");
                provider.HostComm.Hold("DEV-A");
                var first = stack.BeginSend(new SendRequestSpecifier(device, Request(1), context));
                Assert.True(provider.HostComm.Arrived.Wait(TestStack.Timeout));
                var queuedSpec = new SendRequestSpecifier(device, Request(2), context);
                var queued = stack.BeginSend(queuedSpec);
                Assert.True(provider.Comm.Queued.Wait(TestStack.Timeout) && provider.Comm.Queued.Wait(TestStack.Timeout));

                var cancel = stack.Manager.BeginCancelRequest(new CancelRequestSpecifier(device, context, queuedSpec.RequestId), null, null);
                Assert.True(cancel.AsyncWaitHandle.WaitOne(TestStack.Timeout), "the cancel did not complete");
                Assert.True(stack.Manager.EndCancelRequest(cancel).Status.IsSuccessful);

                var cancelled = stack.EndSend(queued);
                Assert.Equal(StatusCodes.CommonStatus.Cancelled, cancelled.Status.StatusData);
                Assert.False(cancelled.Status.IsSuccessful);
                Assert.Null(cancelled.Response);

                provider.HostComm.Release("DEV-A");
                var answered = stack.EndSend(first);
                Assert.Equal(StatusCodes.CommunicationManagerStatus.Ok, answered.Status.StatusData);
                Assert.Equal(new byte[] { (byte)'D', (byte)'E', (byte)'V', (byte)'-', (byte)'A', 1 }, answered.Response.ResponseData);
                Assert.Equal(new[] { "DEV-A:1" }, provider.HostComm.Sent.ToArray());
            }
        }
    }
}
