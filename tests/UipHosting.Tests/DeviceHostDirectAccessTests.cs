using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using DeviceHost;
using Fdi.DeviceAccess;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Implementation;
using Velledex.UIPHosting;
using Xunit;
using ClientAccessControl = Velledex.CCS.Client.Interfaces.IAccessControl;

namespace UipHosting.Tests
{
    public partial class DeviceHostUipTests
    {
        /// <summary>
        /// A raw HART command as 083's proof test sends it, on PT-301, with the calls its TransferHelper makes (the
        /// helper itself hands its reply to a WPF dispatcher, which Mono's WindowsBase does not run): under the lock the
        /// device screen holds for its user, and none of the UIP's own, it enters direct access, transfers the command
        /// and leaves direct access (the information model runs these three past the device's session, which holds the
        /// device's other activities back meanwhile); the window's close then finds no direct access left to leave.
        /// </summary>
        [Fact]
        public void TheUipsRawCommand_UnderTheScreensLock_ReachesTheDevice()
        {
            var access = _stack.Access;
            var screensLock = _stack.Stack.Client.ModelFactory.Create<ClientAccessControl, DeviceSpecifier>(new DeviceSpecifier(new SystemId(UipStackFixture.Device)), new ModelContext("operator"));
            Assert.True(screensLock.InitLock().Status.IsSuccessful);
            try
            {
                // BeginInitDirectAccess waits for the information model's answer before it returns
                var entered = Task.Run(() => Call(cb => access.DirectAccess.BeginInitDirectAccess(string.Empty, cb, null), r => { access.DirectAccess.EndInitDirectAccess(r); return true; }));
                Assert.True(entered.Wait(UipStackFixture.Timeout), "entering direct access did not end");
                try
                {
                    var hart = HartProtocolHandler.HartNamespace;
                    var sendData = new XElement(hart + "sendData", new XAttribute("COMMAND", "0"), new XAttribute("REQUEST", "")).ToString();
                    var reply = XElement.Parse(Call(cb => access.DirectAccess.BeginTransfer(sendData, cb, null), access.DirectAccess.EndTransfer));
                    Assert.Equal(hart + "receiveData", reply.Name);
                    Assert.Equal("0", reply.Attribute("COMMAND").Value);
                    // response code and device status, then command 0's identity: 254, the expanded device type and the
                    // device id PT-301 is addressed by (DeviceHost.settings.xml: 1A5E123456)
                    var replyHex = reply.Attribute("REPLY").Value;
                    Assert.StartsWith("00", replyHex);
                    Assert.Equal("FE1A5E", replyHex.Substring(4, 6));
                    Assert.Equal("123456", replyHex.Substring(4 + 2 * 9, 6));
                }
                finally
                {
                    Call(cb => access.DirectAccess.BeginExitDirectAccess(false, cb, null), r => { access.DirectAccess.EndExitDirectAccess(r); return true; });
                }

                Assert.True(((DeviceAccessUip)access).DisposeAsync().Result);
            }
            finally
            {
                screensLock.ExitLock();
            }
        }
    }
}
