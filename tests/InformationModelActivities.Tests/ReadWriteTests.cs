/*
 * Writes and reads a single PlainNode's Value attribute through ActivityManager. RangedValue
 * serves the attribute and completes every call before returning. The local functions Write and
 * Read wrap the Begin, Wait.For, End sequence, so each step of the test is one call. Order
 * matters: the refused write is judged by reading back the value left by the accepted write before
 * it.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Xunit;

namespace InformationModelActivities.Tests
{
    /// <summary>
    /// Reading and writing a parameter through ActivityManager, with 131's RequestDispatcher building the activities:
    /// a written value is read back; a value the parameter refuses comes back with the parameter's status.
    /// </summary>
    public class ReadWriteTests
    {
        /// <summary>
        /// One shared context, locale "en", for every specifier here.
        /// </summary>
        private static readonly CallContext English = new CallContext(new TestUser(), "en", 0, "operator");

        /// <summary>A device parameter's value attribute with a range of 0 to 100, as the configuration serves it.</summary>
        private class RangedValue : IAttributeProvider, IAttributeWriter
        {
            /// <summary>
            /// The stored value. It starts at 1f and changes only on an accepted write.
            /// </summary>
            public object Value = 1f;

            public IEnumerable<string> GetReadableAttributes() => new[] { "Value" };
            public IEnumerable<string> GetWritableAttributes() => new[] { "Value" };

            /// <summary>
            /// Completes the result before returning it, reporting whatever Value holds at that
            /// moment with Good status.
            /// </summary>
            public IAsyncResult BeginReadAttributes(InternalReadSpecifier specifier, AsyncCallback callback, object state)
            {
                var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
                asyncResult.SetAsCompleted(new[] { new AttributeReadResult { AttributeName = "Value", AttributeValue = Value, Status = new Status(null, StatusType.Good, true) } }, null, false);
                return asyncResult;
            }

            public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult) => ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();

            /// <summary>
            /// The payload is unboxed as float, so a payload of another boxed type throws
            /// InvalidCastException here. A value from 0 to 100 inclusive is stored and answered
            /// Good. Anything else, for example 250f, leaves Value unchanged and is answered Bad
            /// with DataUnavailable. The attribute name is echoed from the request either way.
            /// </summary>
            public IAsyncResult BeginWriteAttribute(NodeRequest request, AsyncCallback callback, object state)
            {
                var value = (float)request.GetPayload();
                var inRange = value >= 0 && value <= 100;
                if (inRange)
                {
                    Value = value;
                }
                var asyncResult = new AsyncResult<AttributeWriteResult>(callback, state);
                asyncResult.SetAsCompleted(new AttributeWriteResult
                {
                    AttributeName = request.GetName(),
                    Status = inRange ? new Status(null, StatusType.Good, true) : new Status(StatusCodes.InformationModelStatus.DataUnavailable, StatusType.Bad, false)
                }, null, false);
                return asyncResult;
            }

            public AttributeWriteResult EndWriteAttribute(IAsyncResult asyncResult) => ((AsyncResult<AttributeWriteResult>)asyncResult).EndInvoke();
        }

        [Fact]
        public void AWrittenValueIsReadBack_AndARefusedOneReturnsTheParametersStatus()
        {
            var logger = new RecordingLogger();
            var value = new RangedValue();
            var parameter = new PlainNode("PV");
            parameter.AttributeService().AddAttributeProviders(new IAttributeProvider[] { value });
            // The parameter is the table's only node. The device appears only as a SystemId in
            // each specifier.
            var space = new NodeTable(parameter);
            var device = new SystemId("PT-301");
            using (var pool = new Pool(logger))
            {
                var manager = new ActivityManager(space, new ActivityExecutor(Activities.Dispatcher(space, logger), new DeviceActivityStarter(space), pool, logger), logger);

                // Returns the WriteResult whatever its status, so callers assert on it themselves.
                WriteResult Write(string attribute, object newValue)
                {
                    var pending = manager.BeginWrite(new WriteSpecifier(parameter.NodeId, "/", attribute, newValue, English, device), _ => { }, null);
                    Wait.For(pending);
                    return manager.EndWrite(pending);
                }

                // Asserts a successful read with exactly one attribute result, then returns that
                // bare value.
                object Read()
                {
                    var pending = manager.BeginRead(new ReadSpecifier(parameter.NodeId, "/", new[] { "Value" }, English, device), _ => { }, null);
                    Wait.For(pending);
                    ReadResult read = manager.EndRead(pending);
                    Assert.True(read.Status.IsSuccessful);
                    return Assert.Single(read.AttributeReadResults).AttributeValue;
                }

                // 42f lies within 0..100, so it is stored, and the result names the parameter's
                // node.
                var written = Write("Value", 42f);
                Assert.True(written.Status.IsSuccessful);
                Assert.Equal(parameter.NodeId, written.Node.NodeId);
                Assert.Equal(42f, Read());

                // 250f is above 100. The parameter's DataUnavailable comes back to the caller, and
                // the read-back still gives 42f.
                var refused = Write("Value", 250f);
                Assert.Equal(StatusCodes.InformationModelStatus.DataUnavailable, refused.Status.StatusData);
                Assert.Equal(42f, Read());

                // "Unit" is not among RangedValue's writable attributes; the test checks only that
                // this write fails.
                Assert.False(Write("Unit", 3).Status.IsSuccessful);
            }
        }
    }
}
