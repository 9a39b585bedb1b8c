using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using Fdi.DeviceAccess;
using Velledex.CCS.InformationModel.Implementation;
using Xunit;

namespace UipHosting.Tests
{
    public partial class DeviceHostUipTests
    {
        /// <summary>
        /// Direct access as a UIP does it on PT-301: under the UIP's lock it enters direct access, transfers a HART
        /// command XML to the device and leaves direct access (the information model runs these three past the device's
        /// session, which holds the device's other activities back meanwhile).
        /// </summary>
        [Fact]
        public void DirectAccess_UnderTheUipsLock_ATransferOfCommand0ReturnsTheDevicesReply()
        {
            var device = new NodeSpecifier("/", true);
            var access = _stack.Access;
            Call(cb => access.AccessControl.BeginInitLock(device, "UIP", cb, null), r => { access.AccessControl.EndInitLock(r); return true; });
            try
            {
                // BeginInitDirectAccess waits for the information model's answer before it returns
                var entered = Task.Run(() => Call(cb => access.DirectAccess.BeginInitDirectAccess("UIP", cb, null), r => { access.DirectAccess.EndInitDirectAccess(r); return true; }));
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
            }
            finally
            {
                Call(cb => access.AccessControl.BeginExitLock(device, cb, null), r => { access.AccessControl.EndExitLock(r); return true; });
            }
        }
    }
}
