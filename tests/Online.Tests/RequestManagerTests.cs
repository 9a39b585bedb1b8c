using System;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Fdi.Core;
using Xunit;

namespace Online.Tests
{
    /// <summary>Reads of the same value share one device request; other requests are never merged.</summary>
    public class RequestManagerTests
    {
        private static AsyncResult<GetSourceValueResult> Caller() => new AsyncResult<GetSourceValueResult>(ar => { }, null);

        private static RequestManager NewManager() => new RequestManager(new DeviceRequestContextFactory(), new RecordingLogger());

        [Fact]
        public void ReadsOfTheSameValueShareOnePendingDeviceRequest()
        {
            var manager = NewManager();
            // Command 3 replies loop current and pressure.
            var command3 = new DeviceRequest(RequestOperation.Read, Items.LoopCurrent, Items.Pressure);
            var first = Caller();
            var second = Caller();
            var third = Caller();

            Assert.False(manager.TryHandleCall(Items.Pressure, first, command3, null));
            Assert.True(manager.TryHandleCall(Items.LoopCurrent, second, new DeviceRequest(RequestOperation.Read, Items.LoopCurrent), null));
            Assert.True(manager.TryCompleteSourceValue(Items.Pressure, third));
            Assert.False(manager.TryCompleteSourceValue(Items.Tag, Caller()));

            // The reply completes every caller of the request, each with the value it asked for.
            var batch = manager.LookupItem(command3.Name);
            Assert.Same(command3, batch.ResultSet);
            Assert.Equal(new[] { first, second, third }, batch.ResultPairs.Select(p => p.Result));
            Assert.Equal(new[] { Items.Pressure, Items.LoopCurrent, Items.Pressure }, batch.ResultPairs.Select(p => p.ReferenceId));

            // Once answered it is gone: a new read needs a new request.
            Assert.False(manager.TryCompleteSourceValue(Items.Pressure, Caller()));
            Assert.Throws<ArgumentException>(() => manager.LookupItem(command3.Name));
        }

        [Fact]
        public void WritesNeitherTakeReadersNorJoinOtherRequests()
        {
            var manager = NewManager();
            var write = new DeviceRequest(RequestOperation.Write, Items.Tag);
            var secondWrite = new DeviceRequest(RequestOperation.Write, Items.Tag);

            Assert.False(manager.TryHandleCall(Items.Tag, Caller(), write, null));
            Assert.False(manager.TryCompleteSourceValue(Items.Tag, Caller()));
            Assert.False(manager.TryHandleCall(Items.Tag, Caller(), secondWrite, null));

            // Looking a request up by alias leaves it pending.
            Assert.Single(manager.LookupItemByAlias(write.Name).ResultPairs);
            Assert.Single(manager.LookupItem(write.Name).ResultPairs);
            Assert.Single(manager.LookupItem(secondWrite.Name).ResultPairs);
        }

        [Fact]
        public void ARequestsCallersMoveToAnotherPendingReadOfTheSameValue()
        {
            var manager = NewManager();
            var command1 = new DeviceRequest(RequestOperation.Read, Items.Pressure);
            var command3 = new DeviceRequest(RequestOperation.Read, Items.LoopCurrent, Items.Pressure);
            var waiting = Caller();
            manager.TryHandleCall(Items.Pressure, Caller(), command1, null);
            // The second read is registered on its own (the write handler merges nothing here).
            manager.TryHandleCall(Items.LoopCurrent, waiting, command3, null);

            Assert.True(manager.TryWriteValue(Items.Pressure, command3.Name));

            // command3 is gone, its caller now waits on command1; with no other read left, nothing moves.
            Assert.Throws<ArgumentException>(() => manager.LookupItemByAlias(command3.Name));
            Assert.Contains(waiting, manager.LookupItemByAlias(command1.Name).ResultPairs.Select(p => p.Result));
            Assert.False(manager.TryWriteValue(Items.Pressure, command1.Name));
        }
    }
}
