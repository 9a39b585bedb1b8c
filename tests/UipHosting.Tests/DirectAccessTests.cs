using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using DeviceHost;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using InformationModelActivities.Tests;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.DotNet.Implementation;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.InformationModel.Implementation;
using Velledex.CCS.UipHosting.Interfaces;
using Xunit;
using DeviceAccessUip = Velledex.UIPHosting.DeviceAccessUip;
using TransferData = Velledex.UIPHosting.TransferData;
using UipCommandObserver = Velledex.UIPHosting.UipCommandObserver;

namespace UipHosting.Tests
{
    /// <summary>
    /// 139's direct access on DeviceHost's stack: a UIP's HART command XML goes through the information model's
    /// transfer to the simulated HART device, and the device's reply XML comes back to the UIP's callback.
    /// </summary>
    public class DirectAccessTests
    {
        private static readonly XNamespace Hart = HartProtocolHandler.HartNamespace;

        [Fact]
        public void Transfer_ReturnsTheDevicesReplyToTheUipsCallback_AndReportsTheCommand()
        {
            var dir = Path.Combine(Path.GetTempPath(), "UipHosting.Tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var settings = DeviceHostSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.settings.xml"));
            settings.LogFolder = dir;
            var stack = new DeviceStack(settings);
            stack.Start();
            try
            {
                var operatorUser = new TestUser();
                var context = new CallContext(operatorUser, "en", 0, "operator");
                var device = new TestDeviceNode("PT-301", operatorUser);
                var space = new PathSpace(new PlainNode("Root"));
                space.Add("/Objects/DeviceSet/PT-301", device);
                var logger = new RecordingLogger();
                var protocols = new ProtocolResolver(new IRequestBuilder[] { new HartProtocolHandler(new DotNetWrapper()), new FfTransferMessageConverter() }, stack.DeviceInformation);
                var table = Activities.Dispatcher(space, logger, null, stack.ConfigurationSettings, stack.CommunicationBootstrapper.CommunicationManager, protocols);
                var commands = new List<TransferData>();
                using (var pool = new Pool(logger))
                {
                    var manager = new ActivityManager(space, new ActivityExecutor(table, new DeviceActivityStarter(space), pool, logger), logger);
                    IDirectAccess direct = ((IDeviceAccess)new DeviceAccessUip(device.SystemId, Context.Online, new ListTrace(), manager, null, context, logger, null, LaunchSource.External,
                        new UipCommandObserver(w => { }, t => { lock (commands) commands.Add(t); }))).DirectAccess;

                    string reply = null;
                    Exception failure = null;
                    var answered = new ManualResetEvent(false);
                    var sendData = new XElement(Hart + "sendData", new XAttribute("COMMAND", "0"), new XAttribute("REQUEST", "")).ToString();
                    direct.BeginTransfer(sendData, ar =>
                    {
                        try { reply = direct.EndTransfer(ar); }
                        catch (Exception e) { failure = e; }
                        answered.Set();
                    }, null);

                    Assert.True(answered.WaitOne(TimeSpan.FromSeconds(60)), "the UIP's callback was not called");
                    Assert.Null(failure);
                    var receiveData = XElement.Parse(reply);
                    Assert.Equal(Hart + "receiveData", receiveData.Name);
                    Assert.Equal("0", receiveData.Attribute("COMMAND").Value);
                    var command = Assert.Single(commands);
                    Assert.Equal("0", command.Command);
                    Assert.Equal("", command.Request);
                }
            }
            finally
            {
                stack.Shutdown();
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }
    }
}
