using System;
using System.Collections.Generic;
using System.Linq;
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using InformationModelActivities.Tests;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Implementation;
using Velledex.CCS.UipHosting.Interfaces;
using DeviceAccessUip = Velledex.UIPHosting.DeviceAccessUip;
using UipCommandObserver = Velledex.UIPHosting.UipCommandObserver;
using WriteData = Velledex.UIPHosting.WriteData;
using Xunit;

namespace UipHosting.Tests
{
    /// <summary>
    /// 139's DeviceAccessUip over the information model's ActivityManager (131's dispatcher building 051's
    /// activities): a UIP's reads and writes of the device's parameters, as the host hands it the device access.
    /// </summary>
    public class DeviceAccessUipTests
    {
        private static readonly CallContext Operator = new CallContext(new TestUser(), "en", 0, "operator");
        private const string Device = "/Objects/DeviceSet/PT-301/Online/NonEdit";

        /// <summary>A device parameter: its Value read, its UnscaledValue written, as the configuration serves them.</summary>
        private class Parameter : IAttributeProvider, IAttributeWriter
        {
            public object Value;

            public Parameter(object value) { Value = value; }

            public IEnumerable<string> GetReadableAttributes() => new[] { "Value" };
            public IEnumerable<string> GetWritableAttributes() => new[] { "UnscaledValue" };

            public IAsyncResult BeginReadAttributes(InternalReadSpecifier specifier, AsyncCallback callback, object state)
            {
                var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
                asyncResult.SetAsCompleted(new[] { new AttributeReadResult { AttributeName = "Value", AttributeValue = Value, Status = new Status(null, StatusType.Good, true) } }, null, false);
                return asyncResult;
            }

            public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult) => ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();

            public IAsyncResult BeginWriteAttribute(NodeRequest request, AsyncCallback callback, object state)
            {
                Value = request.GetPayload();
                var asyncResult = new AsyncResult<AttributeWriteResult>(callback, state);
                asyncResult.SetAsCompleted(new AttributeWriteResult { AttributeName = request.GetName(), Status = new Status(null, StatusType.Good, true) }, null, false);
                return asyncResult;
            }

            public AttributeWriteResult EndWriteAttribute(IAsyncResult asyncResult) => ((AsyncResult<AttributeWriteResult>)asyncResult).EndInvoke();
        }

        private static PlainNode Node(string name, Parameter parameter)
        {
            var node = new PlainNode(name);
            node.AttributeService().AddAttributeProviders(new IAttributeProvider[] { parameter });
            return node;
        }

        [Fact]
        public void UipReadsPvAndTag_WritesTheTagToTheDevice_AndAMissingNodeGivesBad()
        {
            var logger = new RecordingLogger();
            var pv = new Parameter(42.5f);
            var tag = new Parameter("PT-301");
            var space = new PathSpace(new PlainNode("Root"));
            space.Add(Device + "/ParameterSet/PV", Node("PV", pv));
            space.Add(Device + "/ParameterSet/TAG", Node("TAG", tag));
            var writes = new List<WriteData>();
            using (var pool = new Pool(logger))
            {
                var manager = new ActivityManager(space, new ActivityExecutor(Activities.Dispatcher(space, logger), new DeviceActivityStarter(space), pool, logger), logger);
                var access = new DeviceAccessUip(new SystemId("PT-301"), Context.Online, new ListTrace(), manager, null, Operator, logger, null, LaunchSource.External,
                    new UipCommandObserver(w => { lock (writes) writes.Add(w); }, t => { }));
                IDeviceModel model = ((IDeviceAccess)access).DeviceModel;

                FdiList<Fdi.DeviceAccess.ReadResult> Read(params string[] paths)
                {
                    var pending = model.BeginRead(new FdiList<Fdi.DeviceAccess.ReadSpecifier>(paths.Select(p => new Fdi.DeviceAccess.ReadSpecifier(new NodeSpecifier(p, true), AttributeType.Value))), false, 0, null, null);
                    Done.Wait(pending);
                    return model.EndRead(pending);
                }

                var read = Read("/ParameterSet/PV", "/ParameterSet/TAG", "/ParameterSet/NOPE");
                Assert.Equal(3, read.Count);
                Assert.Equal(StatusCode.Good, read[0].StatusCode);
                Assert.Equal(42.5f, Assert.IsType<FloatValue>(read[0].Value).Value);
                Assert.Equal("PT-301", Assert.IsType<StringValue>(read[1].Value).Value);
                Assert.Equal(StatusCode.Bad, read[2].StatusCode);
                Assert.IsType<NullValue>(read[2].Value);

                var writing = model.BeginWrite(new FdiList<Fdi.DeviceAccess.WriteSpecifier> { new Fdi.DeviceAccess.WriteSpecifier(new NodeSpecifier("/ParameterSet/TAG", true), new StringValue("LT-102")) }, false, null, null);
                Done.Wait(writing);
                var written = model.EndWrite(writing);

                Assert.Equal(StatusCode.Good, Assert.Single(written).StatusCode);
                Assert.Equal("LT-102", tag.Value);
                Assert.Equal("LT-102", Assert.IsType<StringValue>(Read("/ParameterSet/TAG")[0].Value).Value);
                var observed = Assert.Single(writes);
                Assert.Equal("/ParameterSet/TAG", observed.ItemId);
                Assert.Equal("UnscaledValue", observed.VariableName);
                Assert.Equal("LT-102", observed.Value);
            }
        }
    }
}
