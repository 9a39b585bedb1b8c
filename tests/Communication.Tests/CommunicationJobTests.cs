/*
 * Checks that send and identify jobs through the communication manager end with HsiNotFound when
 * the target names no configured HSI. Both tests use a TestStack built from empty settings. The
 * send goes through TestStack.Send. Identify uses the manager's Begin/End pair and waits on the
 * handle first.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Xunit;

namespace Communication.Tests
{
    /// <summary>
    /// Jobs of the communication layer through CommunicationManagerBootstrapper as DeviceHost creates it, on no HSI.
    /// </summary>
    public class CommunicationJobTests
    {
        /// <summary>
        /// Builds a HART request whose payload is the single marker byte. Other test classes reuse
        /// it so that a request can be traced to the host by that byte. The other two arguments are
        /// the same for every caller.
        /// </summary>
        internal static HartRequestData Request(byte marker) => new HartRequestData(3, new[] { marker }, 1);

        [Fact]
        public void SendToDeviceTheResolverNamesNoHsiFor_EndsWithHsiNotFound()
        {
            using (var stack = new TestStack(TestStack.EmptySettings()))
            {
                var result = stack.Send(new SendRequestSpecifier(new SystemId("NO-HSI-1"), Request(1), TestStack.Context("operator")));

                Assert.Equal(StatusCodes.CommunicationManagerStatus.HsiNotFound, result.Status.StatusData);
                Assert.False(result.Status.IsSuccessful);
                // A failed result still names the device it was addressed to.
                Assert.Equal("NO-HSI-1", result.Device.Sid);
            }
        }

        [Fact]
        public void IdentifyOnAnHsiTheResolverDoesNotKnow_EndsWithHsiNotFound()
        {
            using (var stack = new TestStack(TestStack.EmptySettings()))
            {
                var pending = stack.Manager.BeginIdentifyDevice(new IdentifyDeviceSpecifier(new HsiSid("NO-HSI"), "0", TestStack.Context("operator")), _ => { }, null);
                // EndIdentifyDevice runs only after the handle signals within TestStack.Timeout,
                // so a job that never completes fails this assert instead of blocking.
                Assert.True(pending.AsyncWaitHandle.WaitOne(TestStack.Timeout));

                Assert.Equal(StatusCodes.CommunicationManagerStatus.HsiNotFound, stack.Manager.EndIdentifyDevice(pending).Status.StatusData);
            }
        }
    }
}
