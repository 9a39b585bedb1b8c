using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Xml.Linq;
using DeviceHost;
using Fdi;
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
        /// 083's proof test on LT-2140, its raw HART commands sent with the calls its TransferHelper makes for each (the
        /// helper itself hands its reply to a WPF dispatcher, which Mono's WindowsBase does not run): under the lock the
        /// device screen holds for its user, and none of the UIP's own, enter direct access, transfer the command, leave
        /// direct access in the transfer's callback. The replies are judged as 083 does (ucLevelDetector2140H.xaml.cs:
        /// 46-51, 125-206, 254, 273): 204 ready (status byte 8), 202 starts, 204 polled (each running state followed by
        /// 3) until 0, passed, then 3 the loop current; the window's close then finds no direct access left to leave.
        /// </summary>
        [Fact]
        public void TheUipsRawCommand_UnderTheScreensLock_ReachesTheDevice()
        {
            var access = _stack.LevelDetectorAccess;
            var screensLock = _stack.Stack.Client.ModelFactory.Create<ClientAccessControl, DeviceSpecifier>(new DeviceSpecifier(new SystemId(UipStackFixture.LevelDetector)), new ModelContext("operator"));
            Assert.True(screensLock.InitLock().Status.IsSuccessful);
            try
            {
                // TransferHelper.StartTransfer: the reply's data bytes as hex, after the response code "00"
                string Send(int command)
                {
                    var hart = HartProtocolHandler.HartNamespace;
                    var sendData = new XElement(hart + "sendData", new XAttribute("COMMAND", command.ToString()), new XAttribute("REQUEST", "")).ToString();
                    var reply = Task.Run(() => Call(cb =>
                    {
                        access.DirectAccess.EndInitDirectAccess(access.DirectAccess.BeginInitDirectAccess(string.Empty, null, "BeginInitDirectAccess"));
                        return access.DirectAccess.BeginTransfer(sendData, cb, "BeginTransfer");
                    }, r =>
                    {
                        try
                        {
                            return XElement.Parse(access.DirectAccess.EndTransfer(r));
                        }
                        finally
                        {
                            access.DirectAccess.EndExitDirectAccess(access.DirectAccess.BeginExitDirectAccess(false, null, "BeginExitDirectAccess"));
                        }
                    }));
                    Assert.True(reply.Wait(UipStackFixture.Timeout), "command " + command + " did not end");
                    Assert.Equal(command.ToString(), reply.Result.Attribute("COMMAND").Value);
                    var replyHex = reply.Result.Attribute("REPLY").Value;
                    Assert.StartsWith("00", replyHex);
                    return replyHex.Substring(4);
                }

                short Status(string dataBytes) => Convert.ToInt16(dataBytes.Substring(4, 2), 16);
                float LoopCurrent(string dataBytes) => BitConverter.ToSingle(BitConverter.GetBytes(uint.Parse(dataBytes.Substring(0, 8), NumberStyles.AllowHexSpecifier)), 0);

                Assert.Equal(8, Status(Send(204)));
                Send(202);
                var currents = new List<float>();
                short status;
                while ((status = Status(Send(204))) > 0 && status < 11)
                {
                    currents.Add(LoopCurrent(Send(3)));
                    Assert.True(currents.Count < 20, "the proof test did not end");
                }

                Assert.Equal(0, status);   // passed: "Proof-Test sequence complete. No faults detected."
                Assert.Equal(new[] { 4.0f, 20.0f, 3.6f, 22.5f }, currents);   // off, on, low alarm, high alarm
                Assert.Equal("4.00 mA", LoopCurrent(Send(3)).ToString("n2", CultureInfo.InvariantCulture) + " mA");

                Assert.True(((DeviceAccessUip)access).DisposeAsync().Result);
            }
            finally
            {
                screensLock.ExitLock();
            }
        }

        [Fact]
        public void EnteringDirectAccess_WithoutTheDevicesLock_EndsWithAnError()
        {
            var direct = _stack.Access.DirectAccess;
            Assert.ThrowsAny<FdiException>(() => direct.EndInitDirectAccess(direct.BeginInitDirectAccess(string.Empty, null, null)));
        }
    }
}
